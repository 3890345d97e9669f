/*
 * Keeps the joypad-selected item of a scroll list in view by stepping a ScrollViewButton up or
 * down one position per frame. Refresh recaches the selectables and is needed after the list
 * content changes, since Update looks the selection up in that cache.
 */
using System.Collections.Generic;
using Game.UI.Scroll;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
    [RequireComponent(typeof(ScrollRect))]
    [RequireComponent(typeof(ScrollViewButton))]
    public class JoypadItemsScroll : MonoBehaviour
    {
        [SerializeField] protected int maxItemsOnScreen = 6;
        [SerializeField] protected int lookAheadOffset = 1;


        ScrollViewButton scrollViewButton;
        ScrollRect scrollRect;

        List<Selectable> selectables = new List<Selectable>();

        void Start()
        {
            scrollViewButton = GetComponent<ScrollViewButton>();
            scrollRect = GetComponent<ScrollRect>();
            Refresh();
        }

        public void Refresh()
        {
            if (IControl.Mode != IControl.Modes.Joypad)
                return;

            scrollRect.content.GetComponentsInChildren<Selectable>(selectables);

            // Ten Update calls let the scroll catch up by several steps at once; SkipAnimation
            // then jumps straight to the result.
            for (int i = 0; i < 10; i++)
            {
                Update();
            }
            scrollViewButton.SkipAnimation();
        }

        void Update()
        {
            if (IControl.Mode != IControl.Modes.Joypad)
                return;

            if (!scrollViewButton.CanScroll)
            {
                return;
            }

            var select = EventSystem.current.currentSelectedGameObject;
            var selected = select != null ? select.GetComponent<Selectable>() : null;
            if (selected == null)
                return;
            var index = selectables.IndexOf(selected);
            // With 6 on screen, lookahead 1 and ScrollIndex 0, selecting index 5 gives 5-6+1=0 and
            // scrolls down, while index 0 gives -1 and scrolls up; the selection stays one slot
            // inside either edge.
            if (index - maxItemsOnScreen + lookAheadOffset >= scrollViewButton.ScrollIndex)
            {
                scrollViewButton.ScrollDown();
            }
            if (index - lookAheadOffset < scrollViewButton.ScrollIndex)
            {
                scrollViewButton.ScrollUp();
            }
        }
    }
}
