/*
 * Fades this canvas out while the game is idling and back in otherwise, changing alpha by Speed
 * per second. It also turns off raycasts for the whole time the game is idling.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideCanvasOnIdle : MonoBehaviour {

	float alpha;
	CanvasGroup group;
	GraphicRaycaster raycaster;

	public float Speed = 10f;

	void Start ()
	{
		group = GetComponent<CanvasGroup>();
		raycaster = GetComponent<GraphicRaycaster>();
		alpha = 1f;

		if(group == null)
		{
			group = gameObject.AddComponent<CanvasGroup>();
		}
	}

	void Update()
	{
		float newAlpha = alpha;
		if (MimeDex.EventSystem.GameStateHandler.IsIdling)
			newAlpha = Mathf.Clamp01(newAlpha - Speed * Time.deltaTime);
		else
			newAlpha = Mathf.Clamp01(newAlpha + Speed * Time.deltaTime);

		// Writing only on change avoids touching the CanvasGroup once alpha has settled at 0 or 1.
		if (newAlpha != alpha)
		{
			alpha = newAlpha;
			group.alpha = alpha;
		}

		raycaster.enabled = (!MimeDex.EventSystem.GameStateHandler.IsIdling);
	}
}
