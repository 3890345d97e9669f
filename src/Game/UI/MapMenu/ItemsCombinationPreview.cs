/*
 * Shows the two item icons of a pending combination and shakes the panel whenever GameEventBus
 * reports COMBINE_FAIL. It subscribes only while enabled.
 */
using DG.Tweening;
using MimeDex.EventSystem;
using Game.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
	public class ItemsCombinationPreview : MonoBehaviour
	{
		[Header("Failure Animation")]
		[SerializeField] protected float duration = 0.3f;
		[SerializeField] protected int strength = 10;
		[SerializeField] protected int vibrato = 70;

		[Required][SerializeField] protected Image left;
		[Required][SerializeField] protected Image right;

		private RectTransform rectTransform;
		private Tweener shakeTween;

		void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
		}

		void OnEnable()
		{
			GameEventBus.OnEvent += OnEvent;
		}

		void OnDisable()
		{
			GameEventBus.OnEvent -= OnEvent;
		}

		public void SetLeft(InventoryDatabase.Item item)
		{
			left.sprite = item.Icon;
		}

		public void SetRight(InventoryDatabase.Item item)
		{
			right.sprite = item.Icon;
		}

		private void OnEvent(GameEventBus.EventNames name, Params parameters)
		{
			switch (name)
			{
				case GameEventBus.EventNames.COMBINE_FAIL:
					// Completes any running shake before starting the next one, so repeated
					// failures don't stack offsets.
					shakeTween?.Kill(true);
					// The duration, strength and vibrato fields set this shake.
					shakeTween = rectTransform.DOShakeAnchorPos(duration, strength, vibrato);
					break;
				default:
					break;
			}
		}
	}
}
