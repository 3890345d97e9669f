/*
 * Asks a player with a joypad connected whether to use it, as a coroutine that callers run and
 * wait on. Once InControl is set up and a joypad is present, it fades the prompt in and selects
 * the first button. It then waits until a button calls SetCurrentAnswer. Answer 1 switches input
 * to keyboard mode, and any other answer leaves the mode as it is. The buttons are then disabled
 * and the prompt fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.UI.Utils;

namespace Game.Utilities
{
    public class JoypadDetector : MonoBehaviour
    {
        [SerializeField] protected CanvasGroup canvasGroup;
        [SerializeField] protected Button firstButton;
        /// <summary>
        /// −1 means no answer yet; the wait ends on any other value.
        /// </summary>
        int currentAnswer = -1;

        bool isRunning;

        public IEnumerator RunDetector()
        {
            yield return new WaitUntil(() => InControl.InputManager.IsSetup);

            Debug.Log($"Joypad detected: {InControl.InputManager.Devices?.Count}");
            if (IControl.HasJoypad)
            {
                yield return new WaitForSeconds(1.0f);
                isRunning = true;
                yield return canvasGroup.DOFade(1.0f, 1.0f).WaitForCompletion();
                Select();
                // Reset right before waiting, so an answer given earlier cannot end the wait at
                // once.
                currentAnswer = -1;
                yield return new WaitWhile(() => currentAnswer == -1);
                if (currentAnswer == 1)
                {
                    IControl.SetMode(IControl.Modes.Keyboard);
                }
                canvasGroup.interactable = false;
                foreach (var o in canvasGroup.GetComponentsInChildren<Button>())
                {
                    o.interactable = false;
                }
                yield return canvasGroup.DOFade(0.0f, 1.0f).WaitForCompletion();
                isRunning = false;
            }
        }

        public void SetCurrentAnswer(int answer)
        {
            currentAnswer = answer;
        }

        void Update()
        {
            if (!isRunning) return;

            // Only restores focus when nothing is selected and a direction is held, so the joypad
            // can navigate again.
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null) return;

            if (IControl.Actions.Direction.Value != Vector2.zero)
            {
                Select();
            }
        }

        void Select()
        {
            // Suppresses the UI sound for this code-driven selection and turns sound back on right
            // after.
            UISound.NoSound = true;
            firstButton.Select();
            UISound.NoSound = false;
        }
    }
}
