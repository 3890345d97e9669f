/*
 * Shows one card in a bound list. It displays the name and animation from its "data" prop and
 * slides to a centred slot whenever the list changes. When the slide ends it dispatches
 * "animated", and it dispatches "click" only while the shared "active" prop is true.
 */
using DG.Tweening;
using Game.Utilities;
using Game.Utilities.View;
using TMPro;
using UnityEngine;

namespace Game.Songs.Children
{
	public class CardComponent : ViewComponent, IListViewUpdateReceiver, IComponentReadyReceiver
	{
		[SerializeField] protected TextMeshProUGUI LabelText;
		[SerializeField] protected MimeDex.Extensions.DumbImageAnimator AnimatorComponent;
		[SerializeField] protected float PositionX = 100;
		[SerializeField] protected float OffsetY;


		RectTransform rectTransform;
		Vector2 initialPosition;
		bool hover;
		bool clickable;
		Tweener currentTweener;

		void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
		}

		public void OnReady()
		{
			LabelText.text = GetProp<Card>("data").name;
			AnimatorComponent.SetAnimable(GetProp<Card>("data"));
			// Takes the current "active" value so a card created during an animation starts
			// unclickable.
			clickable = GetProp<bool>("active");
		}

		public void OnListViewUpdate(ListInfo listInfo)
		{

            // Centres the slots around zero: with 3 cards the slots are -1, 0 and 1, and with 2
            // cards they are -0.5 and 0.5, each then multiplied by PositionX.
            float position = listInfo.Index - (listInfo.Count - 1) * 0.5f; 
			this.Invoke(() =>
            {
				Vector3 localPosition = new Vector3(position * PositionX, OffsetY, 0);
				currentTweener = rectTransform.DOLocalMove(localPosition, 0.2f).SetEase(Ease.InOutQuad)
								.OnComplete(() => 
								{ 
									// CardBoard waits for this event before reopening input.
									Dispatch("animated", true);
								});
			},0.01f);

		}

		[Watch("active")] void OnActiveChange(bool newValue, bool oldValue)
		{
			clickable = newValue;
			// A hovered card loses its hover state as soon as clicks are disabled.
			if (!clickable && hover)
			{
				Blur();
			}
        }

		public void OnFocus()
		{
			if (hover || !clickable) return;
			Focus();
		}

		public void OnBlur()
		{
			if (!hover || !clickable) return;
			Blur();
		}

		public void Blur()
		{
			if (currentTweener != null)
            {
				currentTweener.Kill(true);
			}
			hover = false;
		}

		public void Focus()
		{
			if (currentTweener != null) currentTweener.Kill(true);
			else initialPosition = rectTransform.anchoredPosition;
			hover = true;
		}

		public void OnClick()
		{
			if (!clickable) return;
			Dispatch("click", true);
		}
	}
}
