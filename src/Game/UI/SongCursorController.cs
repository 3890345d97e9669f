/*
 * Drives the song cursor effect. SONG_CURSOR_SHOW and SONG_CURSOR_HIDE events change SongActive.
 * The setters of SongActive and SongTargetSelected do not animate directly. Each one stores a
 * coroutine in the single nextAnimation slot, and HandleAnimationQueue, started in Start, runs
 * these one after another. Every frame, Update clears the selection while no song is active. It
 * also switches the cursor between "song" and "song_denied" according to the blocking layers,
 * takes the selection from SelectedCharacter, passes the cursor position to the shader, and moves
 * the followers and circle particles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using MimeDex.Extensions;
using MimeDex.EventSystem;
using DG.Tweening;
using Game.Utilities;

namespace Game.UI
{
	/// <summary>
	/// Unity can only serialize and show a generic UnityEvent in the inspector through a
	/// [Serializable] subclass like this one.
	/// </summary>
	[Serializable]
	public class BooleanUnityEvent : UnityEvent<bool> {}

	public class SongCursorController : MonoBehaviour
	{
		[HavingComponents(typeof (IShaderOptionsHelper), typeof (Image))]
		[SerializeField] protected GameObject SaturationTarget;
		[SerializeField] protected float Radius = 0.12f;
		[SerializeField] protected Animator CircleParticleAnimator;
		[SerializeField] protected Transform[] CursorFollowers;
		[SerializeField] protected RectTransform CircleParticles;

		[Header("Glow configuration")]
		[SerializeField] protected UIShaderOptionsHelper GlowShader;

		[Header("Blocking Area")]
		[SerializeField] protected LayerMask BlockingAreaMasks;

		[Header("Events")]
		public IntUnityEvent OnSongActivate;
		public UnityEvent OnSongDeactivate;

		IShaderOptionsHelper shaderOptions;
		Image image;
		IEnumerator nextAnimation;

		ParticleSystem notesParticles;

		bool forceUpdateFollowers = false;

		/// <summary>
		/// The event id: 0 means inactive, and a positive id n starts the activate routine with
		/// index n - 1, so id 3 passes 2. Setting the same value again does nothing.
		/// </summary>
		public int SongActive
		{
			get => _songActive;
			set
			{
				if (_songActive == value) return;
				_songActive = value;
				// The slot holds only one routine, so if two changes happen before the queue picks
				// one up, only the last of them runs.
				if (_songActive > 0) nextAnimation = SongActivateRoutine(_songActive - 1);
				else nextAnimation = SongDeactivateRoutine();
			}
		}
		private int _songActive = 0;

		public bool SongTargetSelected
		{
			get => _songTargetSelected;
			set
			{
				if (_songTargetSelected == value) return;
				_songTargetSelected = value;
				// The value is still stored when no song is active, but no animation is queued.
				if (SongActive == 0) return;
				if (_songTargetSelected) nextAnimation = SongTargetSelectedRoutine();
				else nextAnimation = SongTargetDeselectedRoutine();
			}
		}
		private bool _songTargetSelected = false;

		/// <summary>
		/// A zero-direction 2D raycast hits colliders that overlap its origin, so this tests
		/// whether the cursor point lies inside a collider on the blocking layers.
		/// </summary>
		public bool IsBlocked => Physics2D.Raycast(IControl.cursorWorldPoint, Vector2.zero, 999, BlockingAreaMasks.value);

		IEnumerator SongActivateRoutine(int index)
		{
			image.enabled = true;
			shaderOptions.SetFloat("_Radius", 0);
			shaderOptions.SetFloat("_Saturation", 1);
			// The target becomes visible fully saturated and fades to saturation 0 over 0.3 s,
			// with the radius reset to 0.
			yield return DOTween.To(() => shaderOptions.GetFloat("_Saturation"), v => shaderOptions.SetFloat("_Saturation", v), 0, 0.3f).WaitForCompletion();
		}
		
		IEnumerator SongDeactivateRoutine()
		{
			shaderOptions.SetFloat("_Saturation", 0);
			CircleParticleAnimator.SetBool("Selected", false);
			// The radius grows to 0.5 over 0.5 s. After that the image is hidden and the radius
			// set back to 0, so the next activation starts from nothing.
			yield return DOTween.To(() => shaderOptions.GetFloat("_Radius"), v => shaderOptions.SetFloat("_Radius", v), 0.5f, 0.5f).WaitForCompletion();
			image.enabled = false;
			shaderOptions.SetFloat("_Radius", 0);
		}
		
		IEnumerator SongTargetSelectedRoutine()
		{
			// The image is re-enabled here in case it is still hidden while a song is active.
			if (_songActive > 0 && !image.enabled)
			{
				image.enabled = true;
				shaderOptions.SetFloat("_Radius", 0);
				shaderOptions.SetFloat("_Saturation", 0);
			}
			CircleParticleAnimator.SetBool("Selected", true);
			// The radius grows to Radius (0.12 by default) over 0.15 s.
			yield return DOTween.To(() => shaderOptions.GetFloat("_Radius"), v => shaderOptions.SetFloat("_Radius", v), Radius, 0.15f).SetEase(Ease.Linear).WaitForCompletion();
		}
		 
		IEnumerator SongTargetDeselectedRoutine()
		{
			CircleParticleAnimator.SetBool("Selected", false);
			yield return DOTween.To(() => shaderOptions.GetFloat("_Radius"), v => shaderOptions.SetFloat("_Radius", v), 0, 0.15f).SetEase(Ease.Linear).WaitForCompletion();
		}
		
		void Start()
		{
			image = SaturationTarget.GetComponent<Image>();
			shaderOptions = SaturationTarget.GetComponent<IShaderOptionsHelper>();

			StartCoroutine(HandleAnimationQueue());
			// The queue coroutine has already yielded by this point, because the slot is empty.
			image.enabled = false;
		}
		
		void OnEnable()
		{
			GameEventBus.OnEvent += OnEvent;
			CursorHelper.OnReset += Reset;
		}

		void OnDisable()
		{
			GameEventBus.OnEvent -= OnEvent;
			CursorHelper.OnReset -= Reset;
		}
		
		void OnEvent(GameEventBus.EventNames name, Params param)
		{
			if (name == GameEventBus.EventNames.SONG_CURSOR_SHOW)
			{
				SetLockedCursor("song");
				SongActive = param.Get<int>("id");
				OnSongActivate.Invoke(SongActive);
			}
			else if (name == GameEventBus.EventNames.SONG_CURSOR_HIDE)
			{
				GlobalBehaviour<CursorHelper>.Instance.UnlockCursor();
				Reset();
			}
		}
		
		void Reset()
		{
			// Returns early when already inactive, so OnSongDeactivate is not raised twice.
			if (SongActive == 0) return;
			// SongActive is cleared first so that the SongTargetSelected setter returns early and
			// does not replace the queued deactivate routine with a deselect one.
			SongActive = 0;
			SongTargetSelected = false;
			OnSongDeactivate.Invoke();
		}
		
		void SetLockedCursor(string value)
		{
			// Called every frame while a song is active: it unlocks, sets the cursor and locks it
			// again with "some".
			GlobalBehaviour<CursorHelper>.Instance.UnlockCursor();
			GlobalBehaviour<CursorHelper>.Instance.SetCursor(value);
			GlobalBehaviour<CursorHelper>.Instance.LockCursor("some");
		}

		IEnumerator HandleAnimationQueue()
		{
			while (true)
			{
				if (nextAnimation == null) 
				{
					yield return 0;
					continue;
				}
				// The slot is cleared before the routine runs, so a value set while it runs is
				// kept for the next pass. A running routine is never interrupted.
				IEnumerator animation = nextAnimation;
				nextAnimation = null;
				yield return StartCoroutine(animation);
			}
		}

		public void ShowNotes()
        {
			// The "Notes-Particles" child is looked up on first use and cached after that.
			notesParticles = notesParticles ?? transform.Find("Notes-Particles").GetComponent<ParticleSystem>();
			notesParticles.Play();
			// Keeps the followers tracking the cursor even when no song is active.
			forceUpdateFollowers = true;
        }

		public void HideNotes()
        {
			notesParticles = notesParticles ?? transform.Find("Notes-Particles").GetComponent<ParticleSystem>();
			notesParticles.Stop();
			forceUpdateFollowers = false;
		}

		void Update()
		{
			UpdateTargetSong();
			UpdateCursorAndShader();
			UpdateFollowers();
		}

		void UpdateTargetSong()
		{
			if (_songActive == 0) 
			{
				SongTargetSelected = false;
			}
		}
		

		void UpdateCursorAndShader()
		{
			if (_songActive == 0) return;
			// When blocked, the method returns before the selection and shader center are updated,
			// so both keep their last values.
			if (IsBlocked) 
			{
				SetLockedCursor("song_denied");
				return;
			}
			SetLockedCursor("song");
			SongTargetSelected = SelectedCharacter.current != null && SelectedCharacter.current.AcceptsSong();
			var rect = Camera.main.rect;
			var left = Screen.width * rect.x;
			// x is measured within the camera viewport but y against the full screen height. For
			// example, with a 1920×1080 screen, a full viewport and the cursor at (1440, 540): x =
			// 0.75 and y = 0.5, which gives _CenterX 0.125 and _CenterY 0.
			var x = (IControl.cursorPosition.x - left) / (Screen.width * rect.width);
			var y = IControl.cursorPosition.y / Screen.height;
			shaderOptions.SetFloat("_CenterX", (x - 0.5f) * 0.5f);
			shaderOptions.SetFloat("_CenterY", (y - 0.5f) * 0.5f);
		}

		void UpdateFollowers()
		{
			if (_songActive == 0 && !forceUpdateFollowers) return;
			var position = IControl.cursorWorldPoint;
			// Z is zeroed so that followers stay on the 2D plane.
			position.z = 0;
			foreach (var t in CursorFollowers) t.position = position;
			var screenPoint = IControl.cursorPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(CircleParticles.parent as RectTransform, screenPoint, Camera.main, out var anchoredPosition);
            CircleParticles.anchoredPosition = anchoredPosition;
        }
	}
}
