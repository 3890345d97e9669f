/*
 * Drives one inventory slot in the map menu. OnMount binds an Item model and sets up the button,
 * lock and icon, and OnUpdate later refreshes the count, visibility and highlight. The selected
 * item is not held here but in the global GameStateHandler, so every slot compares its own ID
 * against it. Left click or drag selects or unselects this item. A drop onto a selected character
 * hands the item over, and a right click tries to combine the held item with this one through
 * InventoryDatabase, adjusting PlayerState counts and announcing the result on GameEventBus.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Utilities;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Game.UI.MapMenu
{
	[Obsolete]
	public class ItemHandler : MonoBehaviour, ITranslatable, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPrefabInstantiable
	{
		public TextMeshProUGUI Amount;
		public GameObject Lock;
		public GameObject Selector;
		public TextMeshProUGUI Label;

		private Item item;
		private bool hover = false;

		public int ID => item.Reference.ID;
		public bool IsKeyItem => item.Reference.IsKeyItem;

		public event PrefabInstantiableDelegate OnEvent;

		public void OnMount(object model, int index, params object[] parameters)
		{
			item = model as Item;

			Button button = GetComponent<Button>();
			button.onClick.AddListener(OnSelect);
			// Key items cannot be picked by clicking, and SelectItem also refuses them.
			button.enabled = !IsKeyItem;

			Lock.SetActive(IsKeyItem);

			Image icon = GetComponent<Image>();
			icon.sprite = item.Reference.Icon;
			icon.color = new Color(1f, 1f, 1f, IsKeyItem ? 0.5f : 1f);

			Amount.text = string.Empty;

			Label.gameObject.SetActive(false);
		}

		public void OnUpdate(int index, params object[] parameters)
		{
			// The count shows only above one, for example an amount of 3 gives "x3" and an amount
			// of 1 shows nothing.
			Amount.text = item.Amount > 1 ? "x{0}".FormatWith(item.Amount) : string.Empty;

			// Read before SetActive so this is true only when a hidden slot is becoming visible.
			bool updateIndex = !gameObject.activeSelf && item.Available;
			gameObject.SetActive(item.Available);

			if (updateIndex) {
				// Key items go first among siblings, and all others go to the end.
				transform.SetSiblingIndex(item.Reference.IsKeyItem ? 0 : 1000);
			}
			UpdateSelected();
		}

		void UpdateSelected() {
			bool active = Global<GameStateHandler>.Instance.GetItem() == ID;

			Selector.SetActive(active);
			GetComponent<Image>().enabled = !active;
			Amount.enabled = !active;

			// The label stays shown while the slot is selected or hovered, which OnPointerExit
			// respects.
			Label.gameObject.SetActive(active || hover);
		}

		public void OnSelect() {
			if (Global<GameStateHandler>.Instance.GetVariable(StateVariables.ItemId) == ID) {
				UnselectItem(false);
			} else {
				SelectItem(false);
			}
		}

		void Combine() {
			int current = Global<GameStateHandler>.Instance.GetItem();

			// A value of zero or below counts as nothing held, so the combination fails.
			if (current <= 0) {
				GameEventBus.DispatchEvent(GameEventBus.EventNames.COMBINE_FAIL, Params.Put("item1", current, "item2", ID));
				return;
			}

			// A negative result means the pair has no combination.
			int result = InventoryDatabase.Instance.GetCombination(current, ID);

			if (result < 0) {
				GameEventBus.DispatchEvent(GameEventBus.EventNames.COMBINE_FAIL, Params.Put("item1", current, "item2", ID));
				return;
			}
		
			var playerState = Global<PlayerState>.Instance;

			// Uses up one of each ingredient and adds one result, for example held 3 (count 1)
			// with this 5 (count 2) giving 7 leaves 3 at 0, 5 at 1 and 7 raised by one. If both
			// IDs are the same, that item drops by two.
			playerState.SetItem(current, playerState.GetItem(current) - 1);
			playerState.SetItem(ID, playerState.GetItem(ID) - 1);
			playerState.SetItem(result, playerState.GetItem(result) + 1);

			// Silent, so listeners get only COMBINE_SUCCEED and not a SELECTED_OBJECT event.
			UnselectItem(silent: true);
			GameEventBus.DispatchEvent(GameEventBus.EventNames.COMBINE_SUCCEED, Params.Put("item1", current, "item2", ID, "result", result));
		}

		public void SelectItem(bool silent = false, bool updateGameState = true) {
			if (IsKeyItem) { return; }

			transform.SetSiblingIndex(item.Reference.IsKeyItem ? 0 : 1000);
			Global<GameStateHandler>.Instance.SetItem(ID);
			GlobalBehaviour<CursorHelper>.Instance.SetCursor(new OnScreenCursor(item.Reference.Icon, new Vector2(-18f, 18f)), CURSORS.BUTTON);
			if (updateGameState) {
				// Passes the state through UI and ends it at InGame whatever it was before.
				Global<GameStateHandler>.Instance.State = GAMESTATES.UI;
				Global<GameStateHandler>.Instance.State = GAMESTATES.InGame;
			}

			if (!silent) {
				// Reports the ID read back from the handler after it was set.
				GameEventBus.DispatchEvent(GameEventBus.EventNames.SELECTED_OBJECT, Params.Put("id", Global<GameStateHandler>.Instance.GetItem()));
			}
		}

		public void UnselectItem(bool silent = false, bool updateGameState = true) {
			Global<GameStateHandler>.Instance.UnsetItem();
			GlobalBehaviour<CursorHelper>.Instance.UnsetCursor(CURSORS.BUTTON);
			if (updateGameState) {
				Global<GameStateHandler>.Instance.State = GAMESTATES.UI;
				Global<GameStateHandler>.Instance.State = GAMESTATES.InGame;
			}

			if (!silent) {
				// Reports whatever GetItem returns after the unset.
				GameEventBus.DispatchEvent(GameEventBus.EventNames.SELECTED_OBJECT, Params.Put("id", Global<GameStateHandler>.Instance.GetItem()));
			}
		}

		#region Interfaces
		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Right) {
				Combine();
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			hover = true;
			Label.gameObject.SetActive(true);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (Global<GameStateHandler>.Instance.GetItem() != ID) {
				Label.gameObject.SetActive(false);
			}
			hover = false;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			// Dragging an item that is already selected keeps the selection as it is.
			if (Global<GameStateHandler>.Instance.GetVariable(StateVariables.ItemId) == ID) {
				return;
			}

			SelectItem(silent: false);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if ((SelectedCharacter.current != null)) {
				PlayerMouseController player = Globals.Player.GetComponent<PlayerMouseController>();
				CharacterInterface character = SelectedCharacter.current;

				// The item is unselected only when the character event starts at once. Otherwise
				// the player walks to the cursor point first and the item stays selected.
				if (character.HasInteractiveActivation()) {
					if (character.HasItemNotHandled()) {
						StartCoroutine(character.StartEvent());
						UnselectItem(silent: false, updateGameState: false);
					} else {
						player.GoAndStartEvent(IControl.cursorWorldPoint, SelectedCharacter.current);
						SelectedCharacter.current = null;
					}
					return;
				}
			}
			UnselectItem(silent: false);
		}

		/// <summary>
		/// Left empty, but Unity delivers begin-drag and end-drag events only to objects that also
		/// implement IDragHandler.
		/// </summary>
		public void OnDrag(PointerEventData eventData) { }

		GameObject IPrefabInstantiable.gameObject {
			get { return this.gameObject; }
		}
		#endregion
	}
}
