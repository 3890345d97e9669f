/*
 * Adds joypad-only behavior to the sibling ItemsMapMenu. A combine press switches the joypad state
 * to TransformLeftStick. That state darkens the screen and previews the held item beside the
 * selected row. Any other state hides the preview and restores the instructions. The component
 * watches the menu's Data for "Open" to toggle the combination hint. On bus events, it drops the
 * held item on open, closes on CloseMenu, and returns to Menu after a combination.
 */
using System.Linq;
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Abilities;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
    [RequireComponent(typeof(ItemsMapMenu))]
    public class ItemsMapMenuJoypad : MonoBehaviour
    {
        [Required][SerializeField] protected Image black;
        [Required][SerializeField] protected RectTransform itemsCombinationHint;
        [Required][SerializeField] protected RectTransform instructions;

        [Required][SerializeField] protected ItemsCombinationPreview itemsCombinationPreview;

        [EventCondition(EvaluationTypes.Debug)]
        [SerializeField] protected string combineItemsCondition = "S[3]";

        /// <summary>
        /// The condition string is parsed and evaluated on every read. A positive result enables
        /// combining.
        /// </summary>
        public bool CanCombineItems => ConditionParser.Parse(combineItemsCondition).Evaluate() > 0;

        ItemsMapMenu itemsMapMenu;
        Tweener tweener;

        /// <summary>
        /// Data is created by a field initializer on the sibling, so it already exists when
        /// subscribing here.
        /// </summary>
        void Awake()
        {
            itemsMapMenu = GetComponent<ItemsMapMenu>();
            itemsMapMenu.Data.OnChange += OnDataChanged;
        }

        void OnDestroy()
        {
            itemsMapMenu.Data.OnChange -= OnDataChanged;
        }

        void OnEnable()
        {
            GameEventBus.OnEvent += OnEvent;
            JoypadStateManager.StateChanged += OnStateChanged;
        }

        void OnDisable()
        {
            GameEventBus.OnEvent -= OnEvent;
            JoypadStateManager.StateChanged -= OnStateChanged;
        }

        /// <summary>
        /// Enters combine mode only when the button was pressed, the ability guard allows it and
        /// the menu reports at least two kinds of held items.
        /// </summary>
        void Update()
        {
            if (IControl.Mode != IControl.Modes.joypad)
            {
                return;
            }

            if (!CanCombineItems)
            {
                return;
            }

            if (IControl.Actions.CombineItems.WasPressed
             && Guard.Can(GameAbilities.CombineItemsMode)
             && itemsMapMenu.CanCombine)
            {
                JoypadStateManager.Instance.State = JoypadStates.TransformLeftStick;
            }
        }

        /// <summary>
        /// A CloseMenu event is ignored while in combine mode, so the menu stays open during a
        /// combination.
        /// </summary>
        void OnEvent(GameEventBus.EventNames name, Params parameters)
        {
            if (IControl.Mode != IControl.Modes.joypad)
            {
                return;
            }

            if (name == GameEventBus.EventNames.OpenMenu)
            {
                itemsMapMenu.DeselectItem();

            }
            else if (name == GameEventBus.EventNames.CloseMenu
                  && !JoypadStateManager.Is(JoypadStates.TransformLeftStick))
            {
                itemsMapMenu.CloseMenu();
            }
            else if (name == GameEventBus.EventNames.ItemCombined
                  && JoypadStateManager.Is(JoypadStates.TransformLeftStick))
            {
                // The combination dropped the held item, so the menu state comes back as Cancel brings it.
                JoypadStateManager.Instance.State = JoypadStates.Menu;
            }
        }

        /// <summary>
        /// Entering combine mode fades the overlay to half opacity over 0.3 seconds. Every other
        /// state fades it back to zero. Killing the previous tween first keeps two fades from
        /// running at once. Instructions reappear only if combining is enabled.
        /// </summary>
        void OnStateChanged(JoypadStates current, JoypadStates previous)
        {
            if (current == JoypadStates.TransformLeftStick)
            {
                tweener?.Kill();
                tweener = black.DOFade(.5f, .3f);
                itemsCombinationPreview.gameObject.SetActive(true);
                instructions.gameObject.SetActive(false);
            }
            else
            {
                instructions.gameObject.SetActive(CanCombineItems);
                itemsCombinationPreview.gameObject.SetActive(false);
                tweener?.Kill();
                tweener = black.DOFade(0, .3f);
            }
        }

        /// <summary>
        /// Each frame in combine mode, the left slot gets the entry matching the held ID, or null
        /// when none matches. The right slot gets the menu's last selected row.
        /// </summary>
        void LateUpdate()
        {
            if (IControl.Mode != IControl.Modes.joypad)
            {
                return;
            }

            if (!JoypadStateManager.Is(JoypadStates.TransformLeftStick))
            {
                return;
            }


            var currentSelected = GameStateHandler.Instance.GetItem();
            var items = InventoryDatabase.Instance.Items;

            itemsCombinationPreview.SetLeft(items.FirstOrDefault(e => e.ID == currentSelected));
            itemsCombinationPreview.SetRight(itemsMapMenu.SelectedItem);
        }

        /// <summary>
        /// Only the "Open" key matters, and only in joypad mode. Its value is cast to bool to show
        /// or hide the hint.
        /// </summary>
        void OnDataChanged(string key, object value, object oldValue)
        {
            if (IControl.Mode != IControl.Modes.joypad)
            {
                return;
            }

            if (key == "Open")
            {
                itemsCombinationHint.gameObject.SetActive((bool) value);
            }
        }
    }
}
