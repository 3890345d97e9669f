/*
 * Plays the assigned clip through the UISound base's Play each time a scroll event reaches this
 * object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Game.UI.Utils;

public class UIScrollSound : UISound, IScrollHandler
{
    public AudioClip Clip;

    public void OnScroll(PointerEventData eventData)
    {
        this.Play(this.Clip);
    }
}
