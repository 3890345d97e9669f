/*
 * Runs a tutorial's steps as coroutines on the given MonoBehaviour, strictly one after another.
 * Each step's routine must finish before the next one starts.
 */
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Effects;
using Game.Utilities;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI {
	public static class MonoBehaviourTutorialExtension {
		public static Coroutine RunTutorial(this MonoBehaviour behaviour, TutorialAsset tutorial) {
			return behaviour.StartCoroutine(behaviour.RunTutorialRoutine(tutorial));
		}

		public static IEnumerator RunTutorialRoutine(this MonoBehaviour behaviour, TutorialAsset tutorial) {
			// A step whose condition is not active still gets its turn, but its routine ends at
			// once.
			foreach (TutorialStep step in tutorial.Steps) {
				yield return behaviour.StartCoroutine(step.Run());
			}
		}
	}
}
