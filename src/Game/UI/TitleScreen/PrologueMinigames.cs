/*
 * Handles the prologue minigame menu option. Selecting it opens the confirmation dialog and plays
 * the minigame sequence only on Confirm. Pointer enter and exit set the background Animator's
 * "Shown" bool to true and false.
 */
using UnityEngine;

namespace Game.UI.TitleScreen
{
	public class PrologueMinigames : MonoBehaviour
	{

		[SerializeField]
		protected GameObject menuOption;

		[SerializeField]
		protected Animator background;

		[SerializeField]
		protected ConfirmationDialog dialog;

		[SerializeField]
		protected MimeDex.Extensions.UnityEventSequence playMinigamesSequence;

		[SerializeField]
		protected MimeDex.Extensions.UnityEventSequence backgroundShowSequence;

		[SerializeField]
		protected MimeDex.Extensions.UnityEventSequence backgroundHideSequence;

		private Coroutine routine;

		private void Awake()
		{
			DestroyImmediate(this);
		}

		/// <summary>
		/// A Cancel result does nothing; the sequence coroutine runs on this component.
		/// </summary>
		public void OnMinigameButtonSelected()
		{
			this.dialog.Show(result => {
				if (result == DialogResult.Confirm) {
					StartCoroutine(this.playMinigamesSequence.Invoke());
				}
			});
		}

		public void OnMenuOptionPointerEnter()
		{
			this.background.SetBool("Shown", true);
		}

		public void OnMenuOptionPointerExit()
		{
			this.background.SetBool("Shown", false);
		}
	}
}
