/*
 * Animates the main menu entries when a command is chosen and restores them when the menu state
 * changes. While IsAnimating is true, input is ignored and every entry's select and confirm sounds
 * are muted. Those changes take effect one frame after the watched value changes.
 */
using System.Linq;
using DG.Tweening;
using Game.UI.Utils;
using Game.Utilities.View;
using UniRx;
using UnityEngine;

namespace Game.UI.TitleScreen
{
	public class MainMenuEntriesController : ViewComponent
	{

		[SerializeField]
		protected CanvasGroup[] MenuChoices;

		/// <summary>
		/// Starts true, so commands are ignored until the first IsAnimating update arrives.
		/// </summary>
		private bool isAnimating = true;
		private UISelectableSound[] selectables;

		private void Awake()
		{
			// One entry per MenuChoices element, in the same order; an element without
			// UISelectableSound yields null.
			selectables = MenuChoices.Select(e => e.GetComponent<UISelectableSound>()).ToArray();
		}

		public void OnMenuCommandSelected(int index)
		{
			if (this.isAnimating)
				return;
			// The picked entry grows to 1.2 scale over 2 s and fades after a 1 s delay. Every
			// other entry fades over 0.5 s at once. All Animators are switched off while this
			// runs.
			for (int i = 0; i < MenuChoices.Length; i++)
			{
				if (i == index)MenuChoices[i].GetComponent<RectTransform>().DOScale(1.2f, 2);
				MenuChoices[i].GetComponent<Animator>().enabled = false;
				MenuChoices[i].DOFade(0, .5f).SetDelay(i == index ? 1 : 0);
			}
		}

		[Watch("IsAnimating")]
		private void OnIsAnimatingChanged(bool newValue, bool oldValue) {
			// Applied on the next frame. TakeUntilDisable drops the update if this component is
			// disabled first.
			Observable.NextFrame().TakeUntilDisable(this).Subscribe(i => {
				this.isAnimating = newValue;
				foreach (var selectable in this.selectables) {
					selectable.Muted = newValue;
				}
			});
		}

		[Watch("CurrentState")]
		private void OnCurrentStateChanged(MenuState newValue, MenuState oldValue) {
			// Restores scale 1, the Animator and full alpha, undoing what OnMenuCommandSelected
			// changed.
			for (int i = 0; i < MenuChoices.Length; i++)
			{
				MenuChoices[i].GetComponent<RectTransform>().localScale = Vector3.one;
				MenuChoices[i].GetComponent<Animator>().enabled = true;
				MenuChoices[i].alpha = 1f;
			}
		}
	}
}
