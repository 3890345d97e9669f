/*
 * Full-screen black Image cover that fades in on scene start, can be raised above the UI, and
 * tweens its colour for the base Cover fades.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BlackCover : Cover
{
	public float FadeInTime = 0.5f;
	public float FadeInDelay;
	public bool FadeInOnEnter = true;

	private Canvas canvas;
	private Image image;
	private string initialSortingLayerName;

	void Start()
	{
		image = GetComponent<Image>();
		image.enabled = true;
		canvas = image.canvas;
		// Starts black. The stayBlack teleport parameter, or FadeInOnEnter off, keeps the
		// screen black instead of fading in.
		image.color = Color.black;
		// The starting layer is kept so SetOverUI(false) can put the canvas back after it was
		// moved to the "UI" layer.
		initialSortingLayerName = canvas.sortingLayerName;

		if (FadeInOnEnter && !TeleportManager.Param<bool>("stayBlack"))
		{
			StartCoroutine(FadeInWithDelay());
		}
		else
		{
			image.color = Color.black;
		}
	}

	public override void SetOverUI(bool over)
	{
		canvas.sortingLayerName = over ? "UI" : initialSortingLayerName;
	}

	public IEnumerator FadeInWithDelay()
	{
		// With no delay the fade starts on the same frame, without waiting.
		if (FadeInDelay > 0)
		{
			image.color = Color.black;
			yield return new WaitForSeconds(FadeInDelay);
		}

		// Runs the base FadeOut with FadeInTime.
		StartCoroutine(FadeOut(FadeInTime, true));
	}

	public override IEnumerator FadeTo(float time, Color color)
	{
		float elapsed = 0;
		Color startColor = image.color;
		// The colour is interpolated from whatever it was at the call. With time 0.5, a frame at
		// elapsed 0.25 is halfway. With time 0 or less the loop is skipped.
		while (elapsed < time)
		{
			image.color = Color.Lerp(startColor, color, elapsed / time);
			elapsed += Time.deltaTime;
			yield return null;
		}

		// Elapsed usually passes time between frames, so the exact target is set at the end.
		image.color = color;
	}

	public override void SetColor(Color color)
	{
		image.color = color;
	}
}
