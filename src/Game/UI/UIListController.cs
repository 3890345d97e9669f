/*
 * Shows conditional UI panels keyed by condition expressions. When the game state changes while it
 * is not idling, entries are checked until one parses true. That panel is shown, and the panels
 * checked before it are hidden. A check object is turned on or off for each key, unless its parent
 * is inactive. A UI_LIST_REGISTER event shows the panel stored under a given condition key
 * directly. Showing a panel stores the current game state, switches to UI state, blurs the
 * background and fades the panel in. A click or Cancel then closes it and restores the stored
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MimeDex.Extensions;
using MimeDex.EventSystem;
using DG.Tweening;
using Game.Effects.PostProcessing;
using Game.Utilities;

namespace Game.UI
{
    public class UIListController : MonoBehaviour
    {
        private const float ANIMATION_TIME = 0.2f;

        public StringGameObjectDictionary ConditionalUIs;
        public StringGameObjectDictionary ConditionalChecks;
        public AudioInfo OpenSound;
        public AudioInfo CloseSound;
        GameObject current;
        GAMESTATES previousState;
        /// <summary>
        /// The joypad state from the latest StateChanged call. While it is NONE, conditional panels
        /// are not updated.
        /// </summary>
        JoypadStates nextJoypadState;

        void OnEnable()
        {
            JoypadStateManager.StateChanged += JoypadStateChanged;
            GameStateHandler.StateChanged += StateChanged;
            GameEventBus.OnEvent += OnGameEvent;
        }

        void OnDisable()
        {
            JoypadStateManager.StateChanged -= JoypadStateChanged;
            GameStateHandler.StateChanged -= StateChanged;
            GameEventBus.OnEvent -= OnGameEvent;
        }

        void JoypadStateChanged(JoypadStates current, JoypadStates previous)
        {
            nextJoypadState = current;
        }

        void StateChanged(GAMESTATES value, GAMESTATES oldValue)
        {
            if (GameStateHandler.IsIdling) return;
            UpdateConditionalUI();
            UpdateConditionalChecks();
        }

        void OnGameEvent(GameEventBus.EventNames eventName, Params param)
        {
            if (eventName == GameEventBus.EventNames.UI_LIST_REGISTER)
            {
                var condition = param.Get<string>("condition");
                // A condition key that is not in the dictionary is ignored.
                if (ConditionalUIs.ContainsKey(condition)) ShowUI(ConditionalUIs[condition]);
            }
        }

        void UpdateConditionalUI()
        {
            if (nextJoypadState == JoypadStates.NONE) return;
            foreach (var pair in ConditionalUIs)
            {
                if (ConditionParser.ParseExpression(pair.Key)) 
                {
                    ShowUI(pair.Value);
                    // Panels after the first match are left untouched.
                    break;
                }
                else pair.Value.SetActive(false);
            }
        }

        void UpdateConditionalChecks()
        {
            foreach (var pair in ConditionalChecks)
            {
                // An entry whose parent is inactive is skipped and keeps its state.
                if (!pair.Value.gameObject.transform.parent.gameObject.activeInHierarchy) continue;
                pair.Value.SetActive(ConditionParser.ParseExpression(pair.Key));
            }
        }

        void ShowUI(GameObject ui)
        {
            ui.SetActive(true);
            // This is the state that Close restores.
            previousState = Global<GameStateHandler>.Instance.State;
            Global<GameStateHandler>.Instance.State = GAMESTATES.UI;
            StartCoroutine(Appear(ui));
        }

        IEnumerator Appear(GameObject value)
        {
            StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.StartBlur(ANIMATION_TIME));
            OpenSound.Play();
            yield return StartCoroutine(FadeTo(value, 1));
            // current is set only after the fade-in ends, so close input is ignored during the
            // fade.
            current = value;
            GameEventBus.DispatchEvent(GameEventBus.EventNames.UI_GAMBIARRA_SHOW);
        }

        IEnumerator FadeTo(GameObject subject, float value)
        {
            var group = subject.GetComponent<CanvasGroup>();
            if (group != null)
            {
                yield return group.DOFade(value, ANIMATION_TIME).WaitForCompletion();
            }
            else yield return 0;
        }

        void Update()
        {
            if (current == null) return;
            if (IControl.GetMouseButtonDown(0) || IControl.Actions.Cancel.WasPressed) 
            {
                StartCoroutine(Close(current));
                // Cleared at once so that a single press starts only one Close.
                current = null;
            }
        }

        public IEnumerator Close(GameObject subject)
        {
            // The blur ends alongside the fade-out and is not awaited.
            StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.EndBlur(ANIMATION_TIME));
            Global<GameStateHandler>.Instance.UnsetItem();
            CloseSound.Play();
            yield return StartCoroutine(FadeTo(subject, 0));
            // The panel is deactivated only after the fade completes, and the game state is
            // restored after that.
            subject.SetActive(false);
            Global<GameStateHandler>.Instance.State = previousState;
            GameEventBus.DispatchEvent(GameEventBus.EventNames.UI_GAMBIARRA_HIDE);
        }
    }
}
