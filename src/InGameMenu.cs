/*
 * Pause menu that puts the game into the in-game menu state while enabled and handles cancel and
 * start input. It routes button actions to other scenes, to the title screen, or to external
 * pages. Busy is a single lock, kept as the GraphicRaycaster's disabled state. Each scene change
 * checks it and then takes it, so a repeated click cannot start a second transition. Scene changes
 * fade the shared Cover, tear down the menu and UI, and show the loading canvas before
 * teleporting.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Steamworks;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(TranslationManager))]
[System.Obsolete()]
public class InGameMenu : MonoBehaviour
{
	public GameObject FirstElement;
	public UnityEvent OnCancelButton;

	public float EnabledWithDelay;

	/// <summary>
	/// Busy is the inverse of the raycaster's enabled flag, so while Busy pointer clicks on this
	/// canvas are ignored.
	/// </summary>
	public bool Busy {
		get { return !GetComponent<GraphicRaycaster>().enabled; }
		set {  GetComponent<GraphicRaycaster>().enabled = !value; }
	}

	private static readonly string FACEBOOK_SHARE_URL = @"https://www.facebook.com/sharer/sharer.php?u={0}";
	private static readonly string FACEBOOK_URL = @"https://social.studio.example/game/";
	private static readonly string FAQ_URL = @"http://forum.studio.example/d/5-f-a-q";
	private static readonly string CONTACT_US_URL = @"http://www.studio.example/bug-reports/?videogame=Little+Briar+Rose#content";
	private static readonly string WALKTHROUGH_URL = @"https://chat.studio.example/invite";
	public static string urlToShare = @"http://share.studio.example/game";


	private bool IsSettingsScene
	{
		get
		{
			return SceneManager.GetActiveScene().name == "Settings";
		}
	}

	void Update()
	{
		// Cancel fires even while Busy or in the Settings scene; only the Start path below is
		// guarded.
		if (IControl.Actions.Cancel.WasPressed)
		{
			OnCancelButton.Invoke();
		}

		// Input.GetButtonDown is checked as well as the IControl action, so either source closes
		// the menu.
		if ((IControl.Actions.Start.WasPressed || Input.GetButtonDown("Start")) && !Busy && !IsSettingsScene)
		{
			OnCancelButton.Invoke();
		}

		// Outside keyboard mode the selection is cleared every frame, so no button stays
		// highlighted. An InputField keeps focus so typing is not interrupted.
		if (IControl.Mode != IControl.Modes.Keyboard 
			&& EventSystem.current != null 
			&& EventSystem.current.currentSelectedGameObject != null
			&& EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() == null)
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
	}

	private void OnEnable()
	{
		Global<GameStateHandler>.Instance.State = GAMESTATES.InGameMenu;

		// Apply delay to enable to ignore mouse clicks
		if (EnabledWithDelay > 0)
		{
			Busy = true;
			// Clicks that arrive within EnabledWithDelay seconds of opening are dropped.
			this.Invoke(() => { Busy = false; }, EnabledWithDelay);
		}
	}

	private void OnDisable()
	{
		// Closing always returns the game to Normal state and releases the lock.
		Global<GameStateHandler>.Instance.State = GAMESTATES.Normal;
		Busy = false;
	}

	public void AppearWithDelay(float delay)
	{
		// The cover is placed over the UI for delay seconds while the menu ignores clicks, then
		// both are released together.
		Singleton<Cover>.Instance.SetOverUI(true);

		Busy = true;
		this.Invoke(() =>
		{
			Singleton<Cover>.Instance.SetOverUI(false);
			Busy = false;
		}, delay);
	}

	public void ToTitles()
	{
		if (Busy)
		{
			return;
		}

		Busy = true;
		StartCoroutine(ToTitlesCoroutine());
	}

	public void ToOptions()
	{
		if (Busy)
		{
			return;
		}

		Busy = true;
		StartCoroutine(Teleport("Options"));
	}

	public void ToAccount()
	{
		if (Busy)
		{
			return;
		}

		Busy = true;
		StartCoroutine(Teleport("Account"));
	}

	public void ToWorkshop()
	{
		if (Busy)
		{
			return;
		}

		Busy = true;
		StartCoroutine(Teleport("Workshop"));
	}

	public void ToAchievements()
	{
		if (Busy)
		{
			return;
		}

		Busy = true;
		StartCoroutine(Teleport("Achievements"));
	}

	/// <summary>
	/// Each link method passes fromClickEvent on to OpenURL, which only opens a page when it is
	/// true.
	/// </summary>
	public void ToFacebook(bool fromClickEvent)
	{
		OpenURL(FACEBOOK_URL, fromClickEvent);
	}

	public void Share(bool fromClickEvent)
	{
		OpenURL(string.Format(FACEBOOK_SHARE_URL, urlToShare), fromClickEvent);
	}

	public void ToFAQ(bool fromClickEvent)
	{
		OpenURL(FAQ_URL, fromClickEvent);
	}

	public void ToContactUs(bool fromClickEvent)
	{
		OpenURL(CONTACT_US_URL, fromClickEvent);
	}

	public void ToWalkthrough(bool fromClickEvent)
	{
		OpenURL(WALKTHROUGH_URL, fromClickEvent);
	}

	public void ToRating(bool fromClickEvent)
	{
		if (SteamManager.Initialized)
		{
			SteamFriends.ActivateGameOverlayToWebPage("http://store.steampowered.com/app/YOUR_APP_ID", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
		}
		else
		{
			Debug.LogWarning("Steam not ready");
		}
	}

	public void OpenURL(string url, bool fromClickEvent = true)
	{
		if (fromClickEvent)
		{
			Application.OpenURL(url);
		}
	}

	public void Resume()
	{
		// The menu stays Busy for 0.01 s before it deactivates, so the same input cannot trigger
		// another button in the meantime.
		Busy = true;
		this.Invoke(() =>
		{
			Busy = false;
			gameObject.SetActive(false);
		}, 0.01f);
	}

	void OnCloseRating()
	{
		Busy = false;
	}

	IEnumerator ToTitlesCoroutine()
	{
		// The Settings scene skips unsetting the item, stopping audio and saving. Otherwise the
		// music fades over 0.8 s, audio is killed at 0.9 s, and the save must finish before the
		// file is cleared.
		if (!IsSettingsScene)
		{
			Global<GameStateHandler>.Instance.UnsetItem();
			GlobalBehaviour<Game.Audio.AudioManager>.Instance.FadeOutMusic(0.8f);
			this.Invoke(() => GlobalBehaviour<Game.Audio.AudioManager>.Instance.Kill(false), 0.9f);
			yield return StartCoroutine(SaveSyncManager.SaveRoutine());
		}
		SaveService.CurrentFile = null;
		// skipData is set so the teleport carries no spawn position or return scene.
		yield return StartCoroutine(Teleport("Intro", true));
	}

	IEnumerator Teleport(string map, bool skipData = false)
	{
		// The menu and event system objects are destroyed first, so no further UI input reaches
		// this object during the transition.
		Destroy(GameObject.Find("menu"));
		Destroy(GameObject.Find("EventSystem"));
		Singleton<Cover>.Instance.SetOverUI(true);
		// The fade is awaited, so the UI is destroyed and the loading image shown only once the
		// screen is covered.
		yield return StartCoroutine(Singleton<Cover>.Instance.FadeIn(0.5f, true));
		Game.UI.UILoader.DestroyAll();
		GlobalBehaviour<LoadingCanvas>.Instance.Enabled = true;
		if (skipData)
		{
			yield return TeleportManager.Teleport(map, null, GAMESTATES.Normal);
		}
		else
		{
			// When a player exists, its position is passed as spawnPosition; in both cases the
			// current scene name is passed as back.
			yield return TeleportManager.Teleport(map, Globals.Player ? new Params
			{
				{ "spawnPosition", (Vector2)Globals.Player.transform.position },
				{ "back", SceneManager.GetActiveScene().name }
			} : new Params
			{
				{ "back", SceneManager.GetActiveScene().name }
			}, GAMESTATES.Normal);
		}
	}
}
