/*
 * Adds gamepad handling on top of SongPlayerMenu on the same object, and does nothing while the
 * mouse is the input mode. It turns song selection and reset events from the bus into
 * JoypadStateManager states (SONGPLAYER, MINIGAME, SONGSELECT) and clears the UI selection. Each
 * frame it fades a dimming image and reads the menu and cancel actions, which depend on what the
 * abilities allow. OnJoypadActive tells listeners whether the gamepad is the current input mode,
 * both at startup and on every input change.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Abilities;
using Game.Utilities;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
    /// <summary>
    /// Links song player events with joypad functionality
    /// </summary>
    [RequireComponent(typeof(SongPlayerMenu))]
    public class SongPlayerMenuJoypad : MonoBehaviour
    {
        [SerializeField]
        protected Image black;
        /// <summary>
        /// Alpha change per second; at 2 the dimming image goes from 0 to 0.5 in 0.25 seconds.
        /// </summary>
        [SerializeField]
        protected float blackFadeSpeed = 2;
        /// <summary>
        /// Must evaluate above 0 for MenuRight to open song selection.
        /// </summary>
        [EventCondition]
        [SerializeField]
        protected string condition;

        [SerializeField]
        protected BooleanUnityEvent OnJoypadActive;

        protected SongPlayerMenu songPlayerMenu;

        void Awake()
        {
            songPlayerMenu = GetComponent<SongPlayerMenu>();
            // Reports the starting input mode, because OnInputChanged fires only on later changes.
            OnInputChanged();
        }

        void OnEnable()
        {
            GameEventBus.OnEvent += OnGameEvent;
            IControl.OnInputChanged += OnInputChanged;
        }
        void OnDisable()
        {
            GameEventBus.OnEvent -= OnGameEvent;
            IControl.OnInputChanged -= OnInputChanged;
        }
        void OnInputChanged()
        {
            OnJoypadActive.Invoke(IControl.Mode == IControl.Modes.GamePad);
        }

        void OnGameEvent(GameEventBus.EventNames eventName, Params parameters)
        {
            if (IControl.Mode != IControl.Modes.GamePad) return;

            if (eventName == GameEventBus.EventNames.SongSelected)
            {
                Global<JoypadStateManager>.Instance.ShowCursor();
                Global<JoypadStateManager>.Instance.State = JoypadStates.SONGPLAYER;
                EventSystem.current?.SetSelectedGameObject(null);
            }
            else if (eventName == GameEventBus.EventNames.ResetSongPlayer)
            {
                // Clearing the current character and hiding the cursor sends the joypad back to
                // minigame control.
                SelectedCharacter.current = null;
                Global<JoypadStateManager>.Instance.HideCursor();
                Global<JoypadStateManager>.Instance.State = JoypadStates.MINIGAME;
                EventSystem.current?.SetSelectedGameObject(null);
            }
        }

        private void Update()
        {
            if (IControl.Mode != IControl.Modes.GamePad) return;
            // Moves the alpha toward 0.5 while song selection can be cancelled, and toward 0
            // otherwise; MoveTowards never overshoots the target.
            black.color = new Color(black.color.r, black.color.g, black.color.b, Mathf.MoveTowards(black.color.a, Guard.Can(GameAbilities.CancelSongSelect) ? 0.5f : 0f, Time.deltaTime * blackFadeSpeed));
            UpdateJoypad();
        }

        void UpdateJoypad()
        {
            // The branches below are checked in order, and each return makes sure one press
            // triggers at most one action. This matters because MenuRight both opens and cancels
            // song selection: when both abilities are allowed, opening wins.
            if (GameStateHandler.IsIdling) return;

            var actions = IControl.Actions;
            if (Guard.Can(GameAbilities.StartSongSelect) && actions.MenuRight.WasPressed && ConditionParser.Parse(condition).Evaluate() > 0)
            {
                songPlayerMenu.Buttons[0].Select();
                Global<JoypadStateManager>.Instance.State = JoypadStates.SONGSELECT;
                return;
            }
            // Leaving song selection puts every button back to Base and clears the UI selection,
            // but the stored song index stays as it is.
            if (Guard.Can(GameAbilities.CancelSongSelect) && (actions.Cancel.WasPressed || actions.MenuRight.WasPressed))
            {
                Global<JoypadStateManager>.Instance.State = JoypadStates.MINIGAME;
                foreach (var item in songPlayerMenu.Buttons)
                {
                    item.Status = SongMenuStatus.Base;
                }
                UnityEngine.EventSystems.EventSystem.current?.SetSelectedGameObject(null);
                return;
            }
            // Reached only when the cancel branch above did not run, so a press that leaves song
            // selection does not also clear the chosen song.
            if (IControl.Actions.Cancel.WasPressed && Guard.Can(GameAbilities.UnselectSong))
            {
                songPlayerMenu.ClearSelectedSong();
            }
        }

    }
}
