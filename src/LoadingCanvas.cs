/*
 * Persistent loading image that is hidden on every active-scene change and pulses its alpha while
 * enabled.
 */
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Prefab]
public class LoadingCanvas : GlobalBehaviour<LoadingCanvas>
{
	public float Speed = 1.0f;
	public Image ImageComponent;

	private float enableTime = 0.0f;

	private void Awake()
	{
		Enabled = false;
		SceneManager.activeSceneChanged += OnSceneChanged;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		SceneManager.activeSceneChanged -= OnSceneChanged;
	}

	private void OnSceneChanged(Scene arg0, Scene arg1)
	{
		Enabled = false;
	}

	public bool Enabled
	{
		set
		{
			ImageComponent.enabled = value;

			if (value)
			{
				enableTime = Time.time;
			}
		}

		get
		{
			return ImageComponent.enabled;
		}
	}

	private void Update()
	{
		if (Enabled)
		{
			// sin(1.5π) is -1, so each showing starts fully transparent and reaches full alpha
			// after π / Speed seconds.
			var alpha = (1.0f + Mathf.Sin(Mathf.PI * 1.5f + (Time.time - enableTime) * Speed)) * 0.5f;
			ImageComponent.color = new Color(1.0f, 1.0f, 1.0f, alpha);
		}
	}
}
