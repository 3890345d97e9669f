/*
 * Hides a TextMeshPro label and lays two tinted copies of its text over it, each driven by its own
 * TextHorrorAnimation with separate settings. Run is a coroutine: each `yield return null` waits
 * one frame, so the copies are enabled, get their animation components and start playing on three
 * successive frames. Reset makes the original visible again and destroys the copies.
 */
using Game.Effects.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Effects {
	public class TextHorrorRuner {
		public static IEnumerator Run(TextMeshProUGUI originalText, HorrorSettings settings) {
			// Both copies are siblings of the original under the same parent, which is what Reset
			// later searches to find and destroy them.
			TextMeshProUGUI secondary = GameObject.Instantiate(originalText.gameObject, originalText.transform.parent).GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI primary = GameObject.Instantiate(originalText.gameObject, originalText.transform.parent).GetComponent<TextMeshProUGUI>();
			// Alpha 0 hides the original while it keeps its place in the layout.
			originalText.alpha = 0;
			primary.text = Game.Effects.Text.MonospaceExtension.StripMonospace(originalText.text);
			secondary.text = primary.text;
			primary.color = settings.PrimaryColor;
			secondary.color = settings.SecondaryColor;
			yield return null;
			primary.enabled = true;
			secondary.enabled = true;
			yield return null;
			var primaryAnimation = primary.gameObject.AddComponent<TextHorrorAnimation>();
			var secondaryAnimation = secondary.gameObject.AddComponent<TextHorrorAnimation>();

			yield return null;
			primaryAnimation.Play(settings.PrimarySettings);
			secondaryAnimation.Play(settings.SecondarySettings);
		}

		public static void Reset(TextMeshProUGUI originalText) {
			originalText.alpha = 1;
			// Every object under the parent carrying a TextHorrorAnimation is destroyed, so this
			// also removes copies left by earlier Run calls.
			foreach (var component in originalText.transform.parent.GetComponentsInChildren<TextHorrorAnimation>()) {
				GameObject.Destroy(component.gameObject);
			}
		}
	}

	[Serializable]
	public class HorrorSettings {
		public TextHorrorSettings PrimarySettings;
		public TextHorrorSettings SecondarySettings;
		public Color PrimaryColor;
		public Color SecondaryColor;
		public Color BackgroundColor;
		public Color ShadowColor;
		public float fontSizeScale = 0.4f;
	}
}
