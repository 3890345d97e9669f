/*
 * Drives one inventory slot in the map menu. It reads its item and amount from view props, mirrors
 * whether that item is the one the game state holds, and glides each frame toward a slot position
 * supplied by the layout. Mouse clicks, right clicks, drags and joypad selection all lead into
 * SelectItem, UnselectItem or Combine. These update the held item, the cursor icon and the player
 * inventory, and announce the outcome on GameEventBus. OnReady must run before the other handlers,
 * because it caches the RectTransform and Button they use. In joypad mode, each frame rebuilds
 * up/down navigation from the visible siblings.
 */
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Utilities;
using Game.Utilities.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Game.UI.MapMenu
{
    public class ItemViewComponent : ViewComponent, ITranslatable, IComponentReadyReceiver, 
        IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Horizontal start offset for the appear slide: with -200, a newly obtained item is placed
        /// 200 units left of its slot and eased back in by Update.
        /// </summary>
        public float AppearAnimationOffset = -200;
        public CanvasGroup Canvas;

        public TextMeshProUGUI Amount;
        public Image Glow;
        public GameObject Lock;
        public GameObject Selector;
        [Header("Label")] 
        public RectTransform LabelContainer;
        public TextMeshProUGUI Label;

        private RectTransform rectTransform;
        /// <summary>
        /// Target anchored position, filled in by OnLayoutChangeX/Y; Update eases toward it, and
        /// velocity carries SmoothDamp's state between frames.
        /// </summary>
        private Vector2 destination;
        private Vector2 velocity = Vector2.zero;
        /// <summary>
        /// Time.time when the amount last went from zero to positive; layout updates within 0.1s of
        /// it restart the slide from the offset.
        /// </summary>
        private float activationTime;
        private bool justObtained = false;
        private Button button;
        private bool hover;
        private bool dragging;

        public int ID { get => GetProp<int>("ID"); }
        public InventoryDatabase.Item Item { get => GetProp<InventoryDatabase.Item>("Item"); }

        public bool IsKeyItem { get => Item.IsKeyItem; }
        public bool IsPreviewable { get => Item.IsPreviewable; }

        /// <summary>
        /// Caches components, wires the click to OnSelect and fills icon, glow, amount and label
        /// from props; key items get the lock shown and the Button disabled, so their clicks never
        /// reach OnSelect.
        /// </summary>
        public void OnReady()
        {
            rectTransform = GetComponent<RectTransform>();

            gameObject.name = Item.Name;

            button = GetComponent<Button>();
            button.onClick.AddListener(OnSelect);
            button.enabled = !IsKeyItem;

            Lock.SetActive(IsKeyItem);
            button.image.sprite = Item.Icon;
            Glow.sprite = Item.IconGlow;
            // Counts above one show as "x3"; a single item or zero shows no text.
            Amount.text = GetProp<int>("Amount") > 1 ? "x{0}".FormatWith(GetProp<int>("Amount")) : string.Empty;
            Label.text = this.Translation("{0}/Name".FormatWith(Item.Name));
            // The label stays hidden until Focus, Update or UpdateSelected shows it.
            LabelContainer.gameObject.SetActive(false);
        }

        [Watch("Amount")]
        void OnAmountChanged(int newValue, int oldValue)
        {
            // Only a change from none to some counts as newly obtained; a change from 2 to 3 just
            // updates the text.
            if (oldValue == 0 && newValue > 0)
            {
                justObtained = true;
                activationTime = Time.time;
                // The hierarchy position sets this slot's place in UpdateSelectablesOrder's
                // up/down navigation: key items go to index 0, others to 1000.
                transform.SetSiblingIndex(IsKeyItem ? 0 : 1000);
                UpdateSelected();
            }
            Amount.text = newValue > 1 ? "x{0}".FormatWith(newValue) : string.Empty;
        }

        [Watch("Open")]
        void OnOpenChanged(bool newValue, bool oldValue)
        {
            // Opening the menu with a just-obtained item snaps it to the offset start so the slide
            // plays; justObtained is cleared on any Open change, so the slide plays once.
            if (newValue && justObtained)
            {
                rectTransform.anchoredPosition = destination + Vector2.right * AppearAnimationOffset;
            }

            // Closing the menu in joypad mode clears the EventSystem selection, so no hidden slot
            // stays selected.
            if (!newValue && oldValue && IControl.Mode == IControl.Modes.Joypad)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }

            justObtained = false;
        }

        [Watch("IsUsing")]
        void OnIsUsingChanged(bool newValue, bool oldValue)
        {
            // When use ends, the slot is placed under the cursor, converted into the parent's
            // local space, so Update eases it back to its slot from there.
            if (oldValue && !newValue)
            {
                Vector2 position;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform.parent.GetComponent<RectTransform>(), IControl.cursorPosition, CurrentCamera, out position);
                rectTransform.anchoredPosition = position;
            }
            // While in use the slot is invisible and tagged "Disabled", which makes
            // UpdateSelectablesOrder skip it.
            Canvas.alpha = newValue ? 0 : 1;
            gameObject.tag = newValue ? "Disabled" : "Untagged";
        }

        private void OnEnable()
        {
            // Subscribing before the null check keeps it paired with OnDisable's unconditional
            // unsubscribe.
            TranslationManager.LanguageChanged += UpdateTranslation;
            JoypadStateManager.StateChanged += OnJoypadStateChanged;

            // Both following calls read Item, so they are skipped while the Item prop is absent.
            if (Item == null)
                return;

            UpdateSelected();
            UpdateTranslation(null);
        }

        private void OnDisable()
        {
            TranslationManager.LanguageChanged -= UpdateTranslation;
            JoypadStateManager.StateChanged -= OnJoypadStateChanged;
        }

        void OnJoypadStateChanged(JoypadStates current, JoypadStates previous)
        {
            // On entering the Items state, the slot holding joypad focus becomes the held item
            // without an event, unless an item is already held; the "itemCombination" dispatch
            // reports that combining has started with this slot.
            if (current == JoypadStates.Items)
            {
                if (Global<GameStateHandler>.Instance.GetItem() > 0)
                    return;
                if (EventSystem.current?.currentSelectedGameObject == button.gameObject)
                {
                    SelectItem(true);
                    transform.SetSiblingIndex(1000);
                    Dispatch("itemCombination", this);
                }
            }
            else if (previous == JoypadStates.Items)
            {
                // Leaving the Items state drops the held item silently and without touching the
                // game state.
                UnselectItem(true, false);
            }
        }

        private void UpdateTranslation(string language)
        {
            Label.text = this.Translation("{0}/Name".FormatWith(Item.Name));
        }

        void OnLayoutChangeX(float x)
        {
            destination.x = x;
            // Layout can arrive just after activation; within 0.1s the slide start moves with the
            // new destination instead of sliding from the old spot.
            if (Time.time - activationTime < 0.1f)
            {
                rectTransform.anchoredPosition = destination + Vector2.right * AppearAnimationOffset;
            }
        }

        void OnLayoutChangeY(float y)
        {
            destination.y = y;
            if (Time.time - activationTime < 0.1f)
            {
                rectTransform.anchoredPosition = destination + Vector2.right * AppearAnimationOffset;
            }
        }

        void OnLayoutChangeSize(Vector2 size)
        {
            rectTransform.sizeDelta = size;
        }

        void Update()
        {
            // While dragging, the slot is neither eased nor given new navigation.
            if (dragging)
            {
                return;
            }
            // SmoothDamp with a 0.1s smoothing time; a hovered slot's label appears only once the
            // slot is within 0.1 units of its destination, so a moving slot never shows it.
            rectTransform.anchoredPosition = Vector2.SmoothDamp(rectTransform.anchoredPosition, destination, ref velocity, 0.1f);
            if (hover && !LabelContainer.gameObject.activeSelf)
            {
                if ((rectTransform.anchoredPosition - destination).magnitude < 0.1f)
                {
                    LabelContainer.gameObject.SetActive(true);
                }
            }
            UpdateSelectablesOrder();
        }

        /// <summary>
        /// Sets this button's up/down navigation to the nearest active, non-"Disabled" siblings in
        /// hierarchy order. For siblings A, B (Disabled), this, C, up is A and down is C; the first
        /// or last eligible slot gets null in that direction.
        /// </summary>
        void UpdateSelectablesOrder()
        {
            if (IControl.Mode == IControl.Modes.MouseOnly)
                return;

            Transform prev = null;
            Transform next = null;
            bool me = false;

            foreach (Transform child in transform.parent)
            {
                if (!child.gameObject.activeSelf || child.gameObject.tag == "Disabled")
                    continue;

                if (child == transform)
                {
                    me = true;
                }
                else
                {
                    if (me)
                    {
                        next = child;
                        break;
                    }
                    prev = child;
                }
            }

            var nav = button.navigation;
            nav.selectOnDown = next?.GetComponent<Selectable>();
            nav.selectOnUp = prev?.GetComponent<Selectable>();
            button.navigation = nav;
        }

        /// <summary>
        /// The held item's slot shows the selector in place of its icon, glow and amount; its label
        /// shows when held or hovered.
        /// </summary>
        void UpdateSelected()
        {
            var selected = Global<GameStateHandler>.Instance.GetItem() == ID;

            Selector.SetActive(selected);
            button.image.enabled = !selected;
            Glow.enabled = !selected;
            Amount.enabled = !selected;
            LabelContainer.gameObject.SetActive(selected || hover);
        }

        /// <summary>
        /// A click in the Items joypad state means combine with the held item; otherwise it
        /// toggles: clicking the held item drops it, and clicking any other picks that one up.
        /// </summary>
        public void OnSelect()
        {
            if (JoypadStateManager.Is(JoypadStates.Items))
            {
                Combine();
                return;
            }
            if (Global<GameStateHandler>.Instance.GetVariable(StateVariables.ItemId) == ID)
            {
                UnselectItem();
                return;
            }
            SelectItem();
        }

        /// <summary>
        /// Combines the held item with this one. With no item held (item &lt;= 0) or no recipe
        /// (negative result), only ItemCombinationFailed is sent. Otherwise, with 3 held, this
        /// being 5 and recipe 8, the counts of 3 and 5 fall by one and 8 rises by one; the held
        /// item is then dropped silently before ItemCombined is sent.
        /// </summary>
        private void Combine()
        {
            var item = Global<GameStateHandler>.Instance.GetItem();
            if (item <= 0)
            {
                GameEventBus.DispatchEvent(GameEventBus.EventNames.ItemCombinationFailed, Params.Put(
                    "item1", item,
                    "item2", ID
                ));
                return;
            }
            var result = InventoryDatabase.Instance.GetCombination(item, ID);
            if (result < 0)
            {
                GameEventBus.DispatchEvent(GameEventBus.EventNames.ItemCombinationFailed, Params.Put(
                    "item1", item,
                    "item2", ID
                ));
                return;
            }
            var player = Global<PlayerState>.Instance;
            player.SetItem(item, player.GetItem(item) - 1);
            player.SetItem(ID, player.GetItem(ID) - 1);
            player.SetItem(result, player.GetItem(result) + 1);
            UnselectItem(true);

            GameEventBus.DispatchEvent(GameEventBus.EventNames.ItemCombined, Params.Put(
                "item1", item,
                "item2", ID,
                "result", result
            ));
        }

        /// <summary>
        /// Makes this the held item and turns the cursor into its icon; silent skips the SelectItem
        /// event, and updateGameState false skips the two state assignments, as the joypad path
        /// does.
        /// </summary>
        public void SelectItem(bool silent = false, bool updateGameState = true)
        {
            if (IControl.Mode == IControl.Modes.MouseOnly)
            {
                transform.SetSiblingIndex(Item.IsKeyItem ? 0 : 1000);
            }
            Global<GameStateHandler>.Instance.SetItem(ID);
            // When condition V[2] evaluates above zero, the cursor helper is reset and V[2] set
            // back to 0 before the item cursor is applied.
            if ((ConditionParser.Parse("V[2]").Evaluate()) > 0)
            {
                GlobalBehaviour<CursorHelper>.Instance.Reset();
                ConditionParser.Parse("V[2]=0").Evaluate();
            }
            GlobalBehaviour<CursorHelper>.Instance.SetCursor(new OnScreenCursor(Item.Icon, new Vector2(0.5f, -0.5f), true), CURSORS.BUTTON);
            if (updateGameState)
            {
                Global<GameStateHandler>.Instance.State = GAMESTATES.SILENT_UNPAUSE;
                Global<GameStateHandler>.Instance.State = GAMESTATES.GAMEPLAY;
            }
            if (!silent)
            {
                GameEventBus.DispatchEvent(GameEventBus.EventNames.SelectItem, Params.Put("id", Global<GameStateHandler>.Instance.GetItem()));
            }
        }

        /// <summary>
        /// Mirror of SelectItem: clears the held item and the item cursor, with the same meaning
        /// for silent and updateGameState.
        /// </summary>
        public void UnselectItem(bool silent = false, bool updateGameState = true)
        {
            Global<GameStateHandler>.Instance.UnsetItem();
            GlobalBehaviour<CursorHelper>.Instance.UnsetCursor(CURSORS.BUTTON);
            if (updateGameState)
            {
                Global<GameStateHandler>.Instance.State = GAMESTATES.SILENT_UNPAUSE;
                Global<GameStateHandler>.Instance.State = GAMESTATES.GAMEPLAY;
            }
            if (!silent)
            {
                GameEventBus.DispatchEvent(GameEventBus.EventNames.UnselectItem, Params.Put("id", ID));
            }
        }

        /// <summary>
        /// Marks hover; if the slot is still moving, Update shows the label later, once it settles.
        /// </summary>
        public void Focus()
        {
            hover = true;
            if ((rectTransform.anchoredPosition - destination).magnitude < 0.1f)
            {
                LabelContainer.gameObject.SetActive(true);
            }
        }

        public void Blur()
        {
            LabelContainer.gameObject.SetActive(false);
            hover = false;
        }

        /// <summary>
        /// Camera of the canvas holding the amount text, used to convert the cursor position into
        /// local space.
        /// </summary>
        Camera CurrentCamera => Amount.canvas.worldCamera;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Right click drops the held item when it is this one; otherwise it tries to combine
            // the held item with this one.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                if (Global<GameStateHandler>.Instance.GetVariable(StateVariables.ItemId) == ID)
                {
                    UnselectItem();
                }
                else
                {
                    Combine();
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Focus();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Blur();
        }

        /// <summary>
        /// Focus and the "selected" dispatch come from EventSystem selection only in joypad mode;
        /// with a mouse, pointer enter and exit drive Focus and Blur.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            if (IControl.Mode == IControl.Modes.Joypad)
            {
                Focus();
                Dispatch("selected", Item);
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (IControl.Mode == IControl.Modes.Joypad)
            {
                Blur();
            }
        }

        /// <summary>
        /// Dragging the already-held item does nothing. Otherwise the drag picks the item up; only
        /// non-previewable items set dragging, which freezes Update's easing.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (Global<GameStateHandler>.Instance.GetVariable(StateVariables.ItemId) == ID)
            {
                return;
            }

            SelectItem();
            if (!IsPreviewable)
            {
                dragging = true;
            }
        }

        /// <summary>
        /// Previewable items stay held after the drag. Otherwise, a drop on a character with
        /// interactive activation either starts its event at once, when it reports an unhandled
        /// item, or sends the player to walk there and start it; any other drop lets go of the held
        /// item.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (IsPreviewable)
            {
                return;
            }
            if (SelectedCharacter.current != null)
            {
                dragging = false;
                var controller = Globals.Player.GetComponent<PlayerMouseController>();
                CharacterInterface character = SelectedCharacter.current;
                if (character.HasInteractiveActivation())
                {
                    if (character.HasItemNotHandled())
                    {
                        StartCoroutine(character.StartEvent());
                        // The event runs with the item dropped but the game state left as is.
                        UnselectItem(false, false);
                    }
                    else
                    {
                        controller.GoAndStartEvent(IControl.cursorWorldPoint, SelectedCharacter.current);
                        // The held item stays selected while the player walks over.
                        SelectedCharacter.current = null;
                    }
                    return;
                }
            }

            UnselectItem(false);
            dragging = false;
        }

        /// <summary>
        /// Left empty; implementing IDragHandler is what lets Unity deliver begin and end drag
        /// events to this object.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            
        }
    }
}
