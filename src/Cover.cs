using System.Collections;
using MimeDex.Extensions;
using UnityEngine;

/// <summary>A full-screen cover of one colour that fades in (hiding the scene) and out (showing it).</summary>
public abstract class Cover : Singleton<Cover>
{
    Color shown = Color.black;

    public abstract IEnumerator FadeTo(float time, Color color);

    public abstract void SetColor(Color color);

    /// <summary>Puts the cover above the UI or back under it.</summary>
    public virtual void SetOverUI(bool over)
    {
    }

    public IEnumerator FadeIn(float time, bool overUI = false) => FadeIn(time, Color.black, overUI);

    /// <summary>Fades to the opaque colour, over the UI too when asked.</summary>
    public IEnumerator FadeIn(float time, Color color, bool overUI = false)
    {
        if (overUI)
        {
            SetOverUI(true);
        }
        shown = new Color(color.r, color.g, color.b, 1);
        yield return FadeTo(time, shown);
    }

    /// <summary>Fades to clear (over the UI meanwhile when asked), then goes back under the UI.</summary>
    public IEnumerator FadeOut(float time, bool overUI = false)
    {
        if (overUI)
        {
            SetOverUI(true);
        }
        yield return FadeTo(time, new Color(shown.r, shown.g, shown.b, 0));
        SetOverUI(false);
    }
}
