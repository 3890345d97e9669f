/*
 * Runs a modal yes/no dialog as a coroutine: show animation, wait for a button, hide animation,
 * then report the result. The result is handed to an optional callback and also yielded last, so
 * Show() callers can read it from the returned Coroutine<DialogResult>. A single result field is
 * shared by every running ShowRoutine.
 */
using System.Collections;
using UnityEngine;
using MimeDex.Extensions;

namespace Game.UI.TitleScreen
{

	public class ConfirmationDialog : Singleton<ConfirmationDialog>
	{

		[SerializeField]
		protected GameObject Container;

		[SerializeField]
		protected UnityEventSequence ShowSequence;

		[SerializeField]
		protected UnityEventSequence HideSequence;

		private DialogResult result;

		/// <summary>Shows the dialog.</summary>
		public Coroutine<DialogResult> Show()
		{
			return this.StartCoroutine<DialogResult>(ShowRoutine());
		}

		public void Show(System.Action<DialogResult> onComplete)
		{
			this.StartCoroutine<DialogResult>(ShowRoutine(onComplete));
		}

		/// <summary>
		/// Buttons call OnConfirm or OnCancel; either one releases the WaitUntil in ShowRoutine.
		/// </summary>
		public void OnConfirm()
		{
			result = DialogResult.Confirm;
		}

		public void OnCancel()
		{
			result = DialogResult.Cancel;
		}

		private IEnumerator ShowRoutine(System.Action<DialogResult> onComplete = null)
		{
			// Resetting to None discards a result left from an earlier showing, so WaitUntil waits
			// for a fresh click.
			result = DialogResult.None;
			Container.SetActive(true);
			yield return StartCoroutine(ShowSequence.Invoke());
			yield return new WaitUntil(() => result != DialogResult.None);
			yield return StartCoroutine(HideSequence.Invoke());
			Container.SetActive(false);
			// The callback fires only after the hide sequence ends and Container is inactive.
			onComplete?.Invoke(result);
			yield return result;
		}
	}
}
