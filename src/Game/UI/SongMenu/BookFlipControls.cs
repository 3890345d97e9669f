/*
 * Routes a book's button events by input mode. With the mouse a press shows the flippable page;
 * with the gamepad, selecting or deselecting shows it, and a press plays the song instead. Song
 * playing is limited by singCondition and by a cooldown of singDuration seconds.
 */
using MimeDex.EventSystem;
using Game.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Game.UI.SongMenu
{
    public class BookFlipControls : MonoBehaviour
    {
        [EventCondition]
        [SerializeField]
        protected string singCondition;

        [SerializeField]
        protected float singDuration = 3;

        [SerializeField]
        protected UnityEvent OnShowFlippable;

        [SerializeField]
        protected UnityEvent OnPlaySong;
        private float time;

        public void OnPress()
        {
            if (IControl.Mode == IControl.Modes.Mouse)
            {
                OnShowFlippable.Invoke();
            }
            else if (Time.time - time > singDuration)
            {
                if (ConditionParser.Parse(singCondition).Evaluate() > 0)
                {
                    time = Time.time;
                    OnPlaySong.Invoke();
                }
            }
        }

        public void OnSelect()
        {
            if (IControl.Mode == IControl.Modes.GamePad)
            {
                OnShowFlippable.Invoke();
            }
        }

        public void OnDeselect()
        {
            if (IControl.Mode == IControl.Modes.GamePad)
            {
                OnShowFlippable.Invoke();
            }
        }
    }
}
