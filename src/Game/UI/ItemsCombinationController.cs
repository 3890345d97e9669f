/*
 * Plays the inventory combination feedback in response to game bus events. A success event looks
 * up both source items and the result by ID, shows their sprites, plays the Combine animation and
 * a localized popup, then saves, with the game held in UI state the whole time. A failure event
 * shakes the button cursor and plays a sound. Both paths share one tween field, which is killed
 * first so that shakes never overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using MimeDex.Extensions;
using MimeDex.EventSystem;
using DG.Tweening;
using System.Linq;
using I2.Loc;
using Game.Utilities;
using Game.UI.Dialog;

namespace Game.UI
{
	public class ItemsCombinationController : MonoBehaviour
	{
		[SerializeField] protected Image item1Image;
		[SerializeField] protected Image item2Image;
		[SerializeField] protected Image resultImage;

		[Header("Success Animation")]
		[SerializeField] protected Animator animator;
		[SerializeField] protected AudioInfo appearSound;
		[SerializeField] protected AudioInfo mergeSound;

		[Header("Failure Animation")]
		[SerializeField] protected float duration = 0.3f;
		[SerializeField] protected int strength = 10;
		[SerializeField] protected int vibrato = 70;
		[SerializeField] protected AudioInfo failureSound;

		Tweener tween;

		void Awake()
        {
			// Sets a fixed 0.3 s and replaces whatever value the inspector holds.
			failureSound.DebounceTime = 0.3f;
        }

		void OnEnable()
		{
			GameEventBus.OnEvent += OnEvent;
		}
		
		void OnDisable()
		{
			GameEventBus.OnEvent -= OnEvent;
		}

		void OnEvent(GameEventBus.EventNames name, Params param)
		{
			if (name == GameEventBus.EventNames.INVENTORY_COMBINATION_FAILURE)
            {
				OnCombinationFailure(param);
			} 
			else if (name == GameEventBus.EventNames.INVENTORY_COMBINATION)
            {
				OnCombination(param);
			}
		}

		void OnCombination(Params param)
		{
			tween?.Kill();

			// Each ID in the event must exist in the database, or else FirstOrDefault hands a null
			// item to MergeItems.
			var items = InventoryDatabase.Instance.Items;
			var item1 = items.FirstOrDefault(i => i.ID == param.Get<int>("item1"));
			var item2 = items.FirstOrDefault(i => i.ID == param.Get<int>("item2"));
			var result = items.FirstOrDefault(i => i.ID == param.Get<int>("result"));

			StartCoroutine(MergeItems(item1, item2, result));
		}

		void OnCombinationFailure(Params param)
        {
			// A failure with no first item (ID 0 or below) gives no feedback at all.
			if (param.Get<int>("item1") <= 0) return;

			tween?.Kill();

			var cursor = GlobalBehaviour<CursorHelper>.Instance.GetCursorSprite(CURSORS.BUTTON);
			// The shake only runs if the button cursor sprite exists, but the sound plays either
			// way.
			if (cursor) tween = cursor.rectTransform.DOShakeAnchorPos(duration, strength, vibrato);
			failureSound.Play();
		}

		IEnumerator MergeItems(InventoryDatabase.Item item1, InventoryDatabase.Item item2, InventoryDatabase.Item result)
		{
			Global<GameStateHandler>.Instance.State = GAMESTATES.UI;

			item1Image.sprite = item1.Image;
			item2Image.sprite = item2.Image;
			resultImage.sprite = result.Image;
			GameEventBus.DispatchEvent(GameEventBus.EventNames.INVENTORY_COMBINATION_ANIMATION_START);
			// The animation is started but not awaited, so the fixed 2.5 s wait below sets the
			// pacing.
			StartCoroutine(animator.PlayAndWait("Combine"));
			yield return new WaitForSeconds(2.5f);

			// A result named "Rope", for example, is looked up as "Inventory/Combo/Rope".
			var key = $"Inventory/Combo/{result.Name}";
			var name = LocalizationManager.GetTermTranslation(key);
			yield return Singleton<DialogPopup>.Instance.Show(name, result, Params.Put("mute", true));

			yield return StartCoroutine(SaveSyncManager.SaveRoutine());

			// IDLE is restored only after the popup closes and the save routine completes.
			Global<GameStateHandler>.Instance.State = GAMESTATES.IDLE;
		}

		public void PlayAppearSound()
		{
			appearSound.Play();
		}

		public void PlayMergeSound()
		{
			mergeSound.Play();
		}
	}
}
