/*
 * Connects the race and frog services to the UI. It subscribes to the countdown, the status and
 * jump events, and forwards values to inspector UnityEvents or names an animation on the animator.
 * LateUpdate sends the jump-timing fraction every frame so bars can follow it.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Game.Utilities;
using Game.Utilities.StateX;
using MimeDex.EventSystem;
using Unity.CustomSerialization;

namespace Game.Minigames.Race
{
    /// <summary>
    /// Concrete subclasses let Unity serialize UnityEvents that take an argument, so they can be
    /// wired in the inspector.
    /// </summary>
    [Serializable] public class FloatEvent : UnityEvent<float> {}
    [Serializable] public class BooleanEvent : UnityEvent<bool> {}
    [Serializable] public class StringEvent : UnityEvent<string> {}

    /// <summary>
    /// Maps countdown numbers to the localized text shown for each.
    /// </summary>
    [Serializable] public class LocalizedDictionary : SerializableDictionary<int, I2.Loc.LocalizedString> {}
    public class UIController : MonoBehaviour
    {
        private readonly RaceService service = StateManager.Put<RaceService>();
        private readonly FrogService frogService = StateManager.Put<FrogService>();

        [SerializeField] protected TextMeshProUGUI countdown;
        [SerializeField, HavingComponents(typeof(IPlayableAnimator))] protected GameObject animator;
        [SerializeField] protected LocalizedDictionary countdownTexts;
        [Header("Sounds")]
        [SerializeField] protected AudioInfo CountdownSound;
        [SerializeField] protected AudioInfo GoSound;

        [Header("")]
        [SerializeField] protected StringEvent countdownValueEvent;
        [SerializeField] protected BooleanEvent countdownVisibleEvent;
        [SerializeField] protected BooleanEvent victoryEvent;
        [SerializeField] protected BooleanEvent loseEvent;
        [SerializeField] protected BooleanEvent gameStartEvent;
        [SerializeField] protected FloatEvent jumpValueEvent;

        private void Start()
        {
            // A UniRx ReactiveProperty sends its current value on subscribe, so the initial 4
            // hides the countdown at once.
            this.service.Countdown.Subscribe(this.UpdateCountdown).AddTo(this);
            // Also fires immediately with the current status, so every flag event gets an initial
            // false or true.
            this.service.Status.Subscribe((status) =>
            {
                this.victoryEvent.Invoke(status == RaceStates.Win);
                this.loseEvent.Invoke(status == RaceStates.Lose);
                this.gameStartEvent.Invoke(status == RaceStates.Race);

                if (status == RaceStates.Win)
                    this.animator.GetComponent<IPlayableAnimator>().Play("Victory");

                if (status == RaceStates.Lose)
                    this.animator.GetComponent<IPlayableAnimator>().Play("Lose");
            }).AddTo(this);

            this.frogService.OnJump.Subscribe(this.OnJump).AddTo(this);
        }

        private void UpdateCountdown(int value)
        {
            // Visible only for 0..3, so the starting 4 and the final -1 both hide the countdown.
            this.countdownVisibleEvent.Invoke(value >= 0 && value < 4);

            // The tick sound plays only for values that have a localized text.
            if (value >= 0 && value < 4 && this.countdownTexts.ContainsKey(value))
            {
                this.CountdownSound.Play();
                this.countdownValueEvent.Invoke(this.countdownTexts[value]);
            }

            // At 0 the go sound and the "Go" animation are added to the tick.
            if (value == 0)
            {
                this.GoSound.Play();
                this.animator.GetComponent<IPlayableAnimator>().Play("Go");
            }
        }

        private void OnJump(Jump jump)
        {
            if (jump.IsCorrect)
            {
                this.animator.GetComponent<IPlayableAnimator>().Play("JumpCorrect");
            }
            else
            {
                this.animator.GetComponent<IPlayableAnimator>().Play("JumpWrong");
            }
        }

        void LateUpdate()
        {
            // Runs after every Update, so the fraction reflects this frame's jump state.
            this.jumpValueEvent.Invoke(this.frogService.Percentage);
        }
    }
}
