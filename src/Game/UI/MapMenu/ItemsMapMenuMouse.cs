/*
 * Shows the combination hint only in mouse mode while combining is enabled, the menu is open and
 * an item is held. It is re-evaluated every frame in Update.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;

namespace Game.UI.MapMenu
{
    [RequireComponent(typeof(ItemsMapMenu))]
    public class ItemsMapMenuMouse : MonoBehaviour
    {
        [EventCondition(EvaluationTypes.Debug)]
        [SerializeField] protected string combineItemsCondition = "S[3]";
        [Required][SerializeField] protected RectTransform itemsCombinationHint;


        public bool CanCombineItems => ConditionParser.Parse(combineItemsCondition).Evaluate() > 0;

        ItemsMapMenu itemsMapMenu;

        void Awake()
        {
            itemsMapMenu = GetComponent<ItemsMapMenu>();
        }

        /// <summary>
        /// Each failed check hides the hint and returns. For example, a condition evaluating to 0
        /// keeps it hidden even with the menu open.
        /// </summary>
        void Update()
        {
            var go = itemsCombinationHint.gameObject;
            if (IControl.Mode != IControl.Modes.mouse)
            {
                go.SetActive(false);
                return;
            }

            if (!CanCombineItems)
            {
                go.SetActive(false);
                return;
            }

            go.SetActive(itemsMapMenu.Open && GameStateHandler.Instance.GetItem() > 0);
        }
    }
}
