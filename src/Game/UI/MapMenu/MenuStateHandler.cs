/*
 * Shows and hides the map menu panel: game state changes fade it in when not idling and out
 * otherwise, and GameEventBus visibility events set its alpha directly. Each button's visibility
 * follows its condition, which is reevaluated on each of these changes. alphaTweener holds the
 * current fade and is killed before every new fade or direct alpha set, so an older fade cannot
 * overwrite it.
 */
using System;
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
    [Serializable]
    public class MapMenuButton
    {
        /// <summary>
        /// Name that a GameMenuSetVisibility event's "animate" value picks out for AnimateBump.
        /// </summary>
        public string Key;
        /// <summary>
        /// The button is shown only while this condition evaluates above zero.
        /// </summary>
        [EventCondition]
        public string Conditional;
        public RectTransform Button;
    }

    public class MenuStateHandler : MonoBehaviour
    {
        public CanvasGroup Panel;

        public MapMenuButton[] Buttons;

        public UnityEvent OnActive;
        public UnityEvent OnInactive;

        private bool active = true;
        private Tweener alphaTweener;

        private void Awake()
        {
            GameStateHandler.StateChanged += StateChanged;
            GameEventBus.OnEvent += GameEventBus_OnEvent;
            UpdateButtonsVisibility();
        }

        private void OnDestroy()
        {
            GameStateHandler.StateChanged -= StateChanged;
            GameEventBus.OnEvent -= GameEventBus_OnEvent;
        }

        private void StateChanged(GAMESTATES value, GAMESTATES oldValue)
        {
            active = !GameStateHandler.IsIdling;

            UpdateButtonsVisibility();
            UpdateActivation();
        }

        private void GameEventBus_OnEvent(GameEventBus.EventNames eventType, Params parameters)
        {
            switch (eventType)
            {
                case GameEventBus.EventNames.GameMenuSetVisibility:
                    // This event always fades and treats its "animate" parameter as the key of a
                    // button to bump; the Force variant reads "animate" as a flag and never bumps.
                    ForceSetVisibility(parameters.Get<bool>("active"), true, parameters.Get<string>("animate"));
                    break;
                case GameEventBus.EventNames.GameMenuSetVisibilityForce:
                    ForceSetVisibility(parameters.Get<bool>("active"), parameters.Get<bool>("animate"), null);
                    break;
            }
        }

        private void ForceSetVisibility(bool visible, bool animate, string bump=null)
        {
            UpdateButtonsVisibility();
            alphaTweener?.Kill();
            if (animate)
                alphaTweener = Panel.DOFade(visible ? 1 : 0, 0.2f);
            else
                Panel.alpha = visible ? 1 : 0;
            if (bump != null)
                AnimateBump(bump);
        }

        public void OpenGameMenu()
        {
            Singleton<GameMenu>.Instance.Show();
        }

        private void UpdateButtonsVisibility()
        {
            foreach (var button in Buttons)
            {
                button.Button.gameObject.SetActive(ConditionParser.Parse(button.Conditional).Evaluate() > 0);
            }
        }

        private void AnimateBump(string key)
        {
            foreach (var button in Buttons)
            {
                if (button.Key == key)
                {
                    // Scales to 1.5 over 0.25s and yoyos back, so after 0.5s the button returns to
                    // its starting scale; only the first button with the key bumps.
                    button.Button.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutCubic);
                    break;
                }
            }
        }

        private void UpdateActivation()
        {
            alphaTweener?.Kill();

            // Interactability switches at once, while the fade waits 0.2s before it starts.
            Panel.interactable = active;
            alphaTweener = Panel.DOFade(active ? 1 : 0, 0.2f).SetDelay(0.2f);
            if (active)
                OnActive.Invoke();
            else
                OnInactive.Invoke();
        }
    }
}
