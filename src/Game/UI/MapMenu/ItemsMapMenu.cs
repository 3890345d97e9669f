/*
 * Drives the map's items panel. It builds one property bag per inventory entry and binds the list
 * to a list view that shows only rows with a positive amount. It fades the panel in and out. The
 * open flag lives in the shared Data bag, which sibling components read and observe. Opening and
 * closing go through OpenMenu and CloseMenu, and each kills any running fade before starting its
 * own. OpenClose toggles between them on scene changes, item use, non-parallel event starts and
 * cancel presses.
 */
using System.Linq;
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI.MapMenu;
using Game.Utilities.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
    public class ItemsMapMenu : MonoBehaviour
    {
        /// <summary>
        /// Duration in seconds of both the fade-in and fade-out tweens.
        /// </summary>
        public float AnimateSpeed = 0.15f;
        /// <summary>
        /// Stored in Data instead of a field, so Data's change notifications reach observers such
        /// as the joypad component, which watches the "Open" key.
        /// </summary>
        public bool Open
        {
            get { return Data.Get<bool>("Open"); }
            set { Data.Set("Open", value); }
        }
        /// <summary>
        /// Backed by the computed entry registered in CreateItems. It becomes true once at least
        /// two different inventory entries have a positive amount.
        /// </summary>
        public bool CanCombine
        {
            get { return Data.Get<bool>("CanCombine"); }
        }
        /// <summary>
        /// Assigned only in OnChildEvent when a row raises "selected". It keeps the last picked
        /// item after the menu closes.
        /// </summary>
        public InventoryDatabase.Item SelectedItem { get; private set; }
        public ListViewComponentRef ItemList;
        public RectTransform Content;
        public CanvasGroup Panel;
        public CanvasGroup ItemsPanel;
        public ScrollRect ScrollView;
        public float Offset;
        RectTransform itemsPanelRect;
        /// <summary>
        /// Stays null until CreateItems runs in Start, so OnDestroy checks it before unbinding.
        /// </summary>
        ObservableList<PropsData> AllItems = null;
        internal readonly PropsData Data = new PropsData();
        /// <summary>
        /// The running fade, kept so the next open or close can kill it before starting the
        /// opposite fade.
        /// </summary>
        Tweener openTweener;
        /// <summary>
        /// The panel rect is cached for the cursor hit tests in Update. The rows are created and
        /// bound before row events are subscribed.
        /// </summary>
        void Start()
        {
            itemsPanelRect = ItemsPanel.GetComponent<RectTransform>();

            CreateItems();
            Refresh();

            ItemList.OnEvent += OnChildEvent;
        }

        void OnDestroy()
        {
            ItemList.OnEvent -= OnChildEvent;
            if (AllItems != null)
            {
                ItemList.Unbind(AllItems);
            }
        }

        /// <summary>
        /// Scene and bus subscriptions follow the enabled state, so a disabled menu reacts to
        /// neither.
        /// </summary>
        void OnEnable()
        {
            SceneManager.activeSceneChanged += OnActiveSceneChanged;
            GameEventBus.OnEvent += OnEvent;
        }

        void OnDisable()
        {
            SceneManager.activeSceneChanged -= OnActiveSceneChanged;
            GameEventBus.OnEvent -= OnEvent;
        }

        /// <summary>
        /// A scene change closes the menu through the toggle if it is open. Otherwise nothing
        /// happens.
        /// </summary>
        void OnActiveSceneChanged(Scene arg0, Scene arg1)
        {
            if (!Open)
            {
                return;
            }

            OpenClose();
        }

        /// <summary>
        /// "selected" carries the picked item. "itemCombination" re-runs the joypad first-row
        /// selection.
        /// </summary>
        void OnChildEvent(int index, string key, object value)
        {
            if (key == "selected")
            {
                SelectedItem = (InventoryDatabase.Item)value;
            }
            if (key == "itemCombination")
            {
                SetFirstSelected();
            }
        }

        /// <summary>
        /// Nothing happens while the menu is closed. Because of that early return, the OpenClose
        /// call below always closes the menu. A GameStates event also clears the UI selection
        /// before closing.
        /// </summary>
        void OnEvent(GameEventBus.EventNames type, Params data)
        {
            if (!Open)
            {
                return;
            }

            if (type == GameEventBus.EventNames.GameStates)
            {
                EventSystem.current.SetSelectedGameObject(null);
                CloseMenu();
            }
            if ((type == GameEventBus.EventNames.ItemUsed) ||
                (IsEventStart(type, data)))
            {
                OpenClose();
            }
        }

        /// <summary>
        /// True only for EventNameStart events whose interpreter lacks the "parallel" flag, so
        /// parallel events leave the menu open.
        /// </summary>
        bool IsEventStart(GameEventBus.EventNames type, Params data)
        {
            return (type == GameEventBus.EventNames.EventNameStart) &&
                         !data.Get<InterpreterEvent>("event").Interpreter.HasFlag("parallel");
        }

        /// <summary>
        /// Each row holds its ID and item plus two computed values, IsUsing and Amount, registered
        /// with the GameState update type. The filter passed to Bind keeps only rows whose Amount
        /// is above zero. For example, an entry with amount 0 stays in AllItems but fails the
        /// filter.
        /// </summary>
        void CreateItems()
        {
            Open = false;

            Data.SetComputed("CanCombine", ComputeCanCombine, PropsData.UpdateTypes.GameState);

            var items = InventoryDatabase.Instance.Items;

            AllItems = new ObservableList<PropsData>(items.Select(e =>
            {
                var data = new PropsData();
                data.Set("ID", e.ID);
                data.Set("Item", e);
                data.SetComputed("IsUsing", ComputeIsUsing, PropsData.UpdateTypes.GameState);
                data.SetComputed("Amount", ComputeAmount, PropsData.UpdateTypes.GameState);

                return data;
            }));

            ItemList.Bind(AllItems, Data, prop =>
            {
                return prop.Get<int>("Amount") > 0;
            });
        }

        /// <summary>
        /// Counts entries, not quantities, and stops at the second match. Amounts 3, 0, 1 return
        /// true at the third entry. A single entry with amount 5 returns false.
        /// </summary>
        static bool ComputeCanCombine(PropsData prop)
        {
            var numberOfItemsInTheInventory = 0;
            var items = InventoryDatabase.Instance.Items;
            foreach (var item in items)
            {
                if (PlayerState.Instance.GetItem(item.ID) > 0)
                {
                    numberOfItemsInTheInventory++;
                    if (numberOfItemsInTheInventory > 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when the item held in the game state has this row's ID.
        /// </summary>
        static bool ComputeIsUsing(PropsData prop)
        {
            return GameStateHandler.Instance.GetItem() == prop.Get<int>("ID");
        }

        /// <summary>
        /// The player's current count of this row's item, which is the value the list filter
        /// checks.
        /// </summary>
        static int ComputeAmount(PropsData prop)
        {
            return PlayerState.Instance.GetItem(prop.Get<int>("ID"));
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// Repeated calls do nothing once closed. Open turns false before the fade, so it already
        /// reads false while the panel is still fading out. Raycasts and interaction are cut
        /// immediately. ToggleItemsMenu is the event the audio component answers with the close
        /// sound.
        /// </summary>
        public void CloseMenu()
        {
            if (!Open)
            {
                return;
            }

            if (openTweener != null)
            {
                openTweener.Kill();
            }

            var group = ItemsPanel.GetComponent<CanvasGroup>();

            Open = false;
            openTweener = group.DOFade(0, AnimateSpeed);
            group.blocksRaycasts = false;
            group.interactable = false;

            ClearSelection();

            GameEventBus.DispatchEvent(GameEventBus.EventNames.ToggleItemsMenu, null);
        }

        /// <summary>
        /// Mirrors CloseMenu. The group is made interactable and Open is set before OpenMenu is
        /// dispatched and before the first row is selected.
        /// </summary>
        public void OpenMenu()
        {
            if (Open)
            {
                return;
            }

            if (openTweener != null)
            {
                openTweener.Kill();
            }

            var group = ItemsPanel.GetComponent<CanvasGroup>();
            openTweener = group.DOFade(1, AnimateSpeed);
            group.blocksRaycasts = true;
            group.interactable = true;

            Open = true;

            GameEventBus.DispatchEvent(GameEventBus.EventNames.OpenMenu, null);

            SetFirstSelected();
        }

        public void OpenClose()
        {
            if (Open)
            {
                CloseMenu();
            }
            else
            {
                OpenMenu();
            }
        }

        /// <summary>
        /// Joypad only. It walks the container holding the first row and selects the first active
        /// child, then refreshes the joypad scroll. It needs ItemList to hold at least one row.
        /// </summary>
        void SetFirstSelected()
        {
            if (IControl.Mode != IControl.Modes.joypad)
            {
                return;
            }

            // Need to use ItemList due to bug that happens when closing the menu before this executes
            var contentTransform = ItemList[0].transform.parent;
            for (var i = 0; i < contentTransform.childCount; i++)
            {
                var child = contentTransform.GetChild(i);
                var go = child.gameObject;
                if (go.activeInHierarchy)
                {
                    child.GetComponent<Button>().Select();
                    break;
                }
            }

            ScrollView.GetComponent<JoypadItemsScroll>().Refresh();
        }

        /// <summary>
        /// Clears the UI selection in joypad mode only, and does nothing when no EventSystem
        /// exists.
        /// </summary>
        void ClearSelection()
        {
            if (IControl.Mode != IControl.Modes.joypad)
            {
                return;
            }

            if (EventSystem.current == null)
            {
                return;
            }

            EventSystem.current.SetSelectedGameObject(null);
        }

        /// <summary>
        /// Does nothing while idling or when no item is held, since IDs below 1 mean none.
        /// Otherwise it drops the held item, sets the state to STANDBY and then EXPLORE, and
        /// removes the button cursor.
        /// </summary>
        public void DeselectItem()
        {
            if (GameStateHandler.IsIdling)
            {
                return;
            }

            if (GameStateHandler.Instance.GetItem() < 1)
            {
                return;
            }

            GameStateHandler.Instance.UnsetItem();
            GameStateHandler.Instance.State = GAMESTATES.STANDBY;
            GameStateHandler.Instance.State = GAMESTATES.EXPLORE;

            CursorHelper.Instance.UnsetCursor(CURSORS.BUTTON);
        }

        /// <summary>
        /// Cancel first drops a held item unless the mouse is over a visible row, and a joypad in
        /// TransformLeftStick returns to Menu. Otherwise it closes the open menu when the cursor is
        /// off the panel. In joypad mode both cursor tests return false. So a held item is always
        /// dropped, and with no item held, cancel closes an open menu.
        /// </summary>
        void Update()
        {

            if (GameStateHandler.IsIdling)
            {
                return;
            }

            HandleSelection();
            if (IControl.GetCancelButtonDown())
            {
                if (GameStateHandler.Instance.GetItem() > 0 && !IsCursorOnItem())
                {
                    DeselectItem();

                    if (JoypadStateManager.Is(JoypadStates.TransformLeftStick))
                    {
                        JoypadStateManager.Instance.State = JoypadStates.Menu;
                    }
                }
                else if (Open && !IsCursorOn(itemsPanelRect))
                {
                    OpenClose();
                }
            }
        }

        /// <summary>
        /// While open in mouse or any other non-joypad mode, the UI selection is cleared every
        /// frame.
        /// </summary>
        void HandleSelection()
        {
            if (!Open)
            {
                return;
            }

            if (IControl.Mode == IControl.Modes.joypad)
            {
                return;
            }

            EventSystem.current?.SetSelectedGameObject(null);
        }

        /// <summary>
        /// Only meaningful for the mouse. It checks active rows one by one against the cursor.
        /// </summary>
        bool IsCursorOnItem()
        {

            if (IControl.Mode != IControl.Modes.mouse)
            {
                return false;
            }

            for (var i = 0; i < ItemList.Count; i++)
            {
                var row = ItemList[i];
                if (row.gameObject.activeInHierarchy && IsCursorOn(row.GetComponent<RectTransform>()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Screen-point test against the rect, using the parent canvas's camera. It always returns
        /// false outside mouse mode.
        /// </summary>
        bool IsCursorOn(RectTransform rectTransform)
        {
            if (IControl.Mode != IControl.Modes.mouse)
            {
                return false;
            }

            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, IControl.cursorPosition, CurrentCamera);
        }

        /// <summary>
        /// Looked up on every access from the nearest parent Canvas.
        /// </summary>
        Camera CurrentCamera => GetComponentInParent<Canvas>().worldCamera;
    }
}
