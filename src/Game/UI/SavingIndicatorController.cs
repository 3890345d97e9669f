/*
 * Plays a named Animator animation over and over while SaveService reports a save in progress. The
 * save start and complete events only set a flag, and a frame-by-frame Start coroutine polls that
 * flag. The handlers stay subscribed only while the component is enabled.
 */
using MimeDex.EventSystem;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI {
	/// <summary>
	/// Here we animate saving on the screen
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class SavingIndicatorController : MonoBehaviour {
		[AnimationList]
		[SerializeField]
		protected string animationName;

		bool isSaving = false;
		Animator animator;

		IEnumerator Start() {
			animator = GetComponent<Animator>();
			while (true) {
				yield return null;
				if (isSaving) {
					// An animation cycle that has already started plays to its end even if the
					// save finishes meanwhile. The flag is checked again only after the cycle
					// ends.
					yield return animator.PlayAndWait(animationName);
					yield return null;
				}
			}
		}

		void OnEnable() {
			SaveService.OnSaveStart += OnSaveStart;
			SaveService.OnSaveComplete += OnSaveComplete;
		}

		void OnDisable() {
			SaveService.OnSaveStart -= OnSaveStart;
			SaveService.OnSaveComplete -= OnSaveComplete;
		}

		void OnSaveStart(string slotName) {
			isSaving = true;
		}

		void OnSaveComplete(string obj) {
			isSaving = false;
		}
	}
}
