namespace Game
{
	using DG.Tweening;
	using MimeDex.Extensions;
	using Game.Effects.Text;
	using Game.UI;
	using System.Collections;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Defaults: opaque black text, no background, waits for input.
	/// </summary>
	public class NarratorOptions
	{
		public bool lettering;
		public Vector2 offset;
		public Color color = new Color(0, 0, 0, 1);
		public Color backgroundColor = new Color(0, 0, 0, 0);
		/// <summary>
		/// Any negative value waits for player input rather than a timer.
		/// </summary>
		public float autoclose = -1; // -1 equals infinite
		public TextAlignmentOptions align = TextAlignmentOptions.Left;
	}

	public class NarratorController : MonoBehaviour
	{
		[Required]
		[SerializeField]
		[HavingComponents(typeof(TextMeshProUGUI), typeof(AdvancedScaleLetteringTextAnimation))]
		protected RectTransform textRect;
		[Required]
		[SerializeField]
		protected Image background;

		[Required]
		[SerializeField]
		protected CanvasGroup group;

		private TextMeshProUGUI textComponent;

		private void Awake()
		{
			this.textComponent = this.textRect.GetComponent<TextMeshProUGUI>();
		}

		/// <summary>
		/// Coroutine that fades in background and text, waits for input or a timer, then fades both
		/// out; null options use the defaults.
		/// </summary>
		public IEnumerator Show(string message, NarratorOptions options = null)
		{
			options = options ?? new NarratorOptions();

			PrepareNarrator(message, options);

			// A fully transparent background colour skips both background fades.
			if (options.backgroundColor.a != 0)
			{
				yield return this.background.DOFade(options.backgroundColor.a, .5f).WaitForCompletion();
			}

			if (options.lettering)
			{
				// if we need to "star letter"...
				yield return StartCoroutine(RunLettering(this.textComponent));
			}
			else
			{
				// otherwise, just fade in...
				yield return this.textComponent.DOFade(1, .5f).WaitForCompletion();
			}

			if (options.autoclose < 0)
			{
				// wait for player input
				yield return StartCoroutine(IControl.WaitForInput());
			}
			else
			{
				// wait autoclose
				yield return new WaitForSeconds(options.autoclose);
			}

			// pre-exit: fade out
			yield return this.textComponent.DOFade(0, .5f).WaitForCompletion();

			if (options.backgroundColor.a != 0)
			{
				yield return this.background.DOFade(0, .5f).WaitForCompletion();
			}
		}

		private void PrepareNarrator(string message, NarratorOptions options)
		{
			// Hidden while text and colours are set up, so no frame shows old text at full alpha.
			this.group.alpha = 0f;
			this.textRect.anchoredPosition = options.offset;

			PrepareText(message, options);
			PrepareBackground(options);

			this.group.alpha = 1f;
		}

		private void PrepareBackground(NarratorOptions options)
		{
			var color = options.backgroundColor;
			// The background starts transparent and fades to the requested alpha in Show.
			color.a = 0;

			this.background.color = color;
		}

		private void PrepareText(string message, NarratorOptions options)
		{
			this.textComponent.alignment = options.align;
			this.textComponent.text = message;
			this.textComponent.color = options.color;

			// we need to unify alpha and color.a since both are used in TMPro...
			this.textComponent.alpha = 0f;
		}

		private IEnumerator RunLettering(TextMeshProUGUI text)
		{
			// Yield 1 frame here to give a chance for the TMP enable routine to run
			// Doing so will recalculate the lettering index count via AddCharFxVertices
			// If you remove the call in OnEnable in AdvancedScaleLetteringTextAnimation, we don't need
			// to yield, but for copatibility sake, leave it like this.
			yield return 0;

			// Alpha is restored because the lettering animation is responsible for revealing the
			// letters.
			text.alpha = 1f;

			var lettering = text.GetComponent<AdvancedScaleLetteringTextAnimation>();
			var letteringRoutine = this.StartStatefulCoroutine(lettering.Run());
			var waitForInput = this.StartStatefulCoroutine(IControl.WaitForInput());

			yield return this.StartCoroutine(StatefulCoroutineUtils.WaitFirstComplete(waitForInput, letteringRoutine));

			// If the user pressed the key before the lettering is complete, stop it.
			if (waitForInput.isComplete)
			{
				this.StopStatefulCoroutine(letteringRoutine);
			}

			// Reset runs in both cases so a stopped animation does not leave letters half-scaled.
			lettering.StopAllCoroutines();
			lettering.Reset();
		}
	}
}
