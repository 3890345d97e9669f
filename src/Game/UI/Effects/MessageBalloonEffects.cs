/*
 * Event-callable effects that restyle the shared message balloon. Start waits one frame, then
 * caches the balloon controller, its text component, and the default font size and colour that
 * ResetBalloonEffects restores. HorrorEffect and ScreamEffect replace the facade's
 * LetteringRoutine and restore the saved one when they finish. HorrorEffect also adds a monospace
 * output filter, waits for the text-ready event, runs the horror text effect and waits for the
 * balloon to hide. Whisper, Scream and Horror scale the font relative to its current size, so
 * repeated calls compound until a reset.
 */
using System;
using System.Collections;
using UnityEngine;
using Game.UI;
using TMPro;
using MimeDex.Extensions;
using MimeDex.EventSystem;
using UnityEngine.UI;
using Game.Effects.Text;
using DG.Tweening;

namespace Game.UI.Effects
{
    public class MessageBalloonEffects : MonoBehaviour, IEventCallable
    {
        [SerializeField]
        protected HorrorSettings horrorSettings;

        private BalloonMessageController balloon;
        private TextMeshProUGUI textComponent;
        private float defaultFontSize;
        private Color defaultFontColor;

        private IEnumerator Start()
        {
            // The lookups below run one frame after start, so the cached fields are only set from
            // then on.
            yield return null;

            balloon = Singleton<MessageFacade>.Instance.Message.GetComponent<BalloonMessageController>();
            textComponent = balloon.TextMesh;
            defaultFontSize = textComponent.fontSize;
            defaultFontColor = textComponent.color;
        }

        /// <summary>
        /// A single step that calls NullAction on this component, which only yields one frame;
        /// installing it as the lettering routine replaces the normal lettering steps.
        /// </summary>
        public CoroutineSteps DummyLettering() {
			CoroutineSteps steps = new CoroutineSteps();
			steps.Steps = new CoroutineSteps.Step[]{
				new CoroutineSteps.Step {
					Component = this,
					MethodName = "NullAction",
					Object = gameObject,
					Parameter = new CoroutineSteps.ParameterValue {
						Type = CoroutineSteps.ParamType.None
					},
				},
			};

			return steps;
		}

        public IEnumerator NullAction()
        {
            yield return null;
        }

        [EventCallable(null)]
        IEnumerator HorrorEffect()
        {
            // dummy letter
            CoroutineSteps lettering = Singleton<MessageFacade>.Instance.LetteringRoutine;
            // The saved routine goes back into place only after the balloon has hidden.
            Singleton<MessageFacade>.Instance.LetteringRoutine = DummyLettering();

            SetBackgroundColor(horrorSettings.BackgroundColor, horrorSettings.ShadowColor);
            textComponent.fontSize *= horrorSettings.fontSizeScale;

            // monospace mode
            balloon.TextOutputFilters.Add(s => {
                return s.ToMonospace(horrorSettings.PrimarySettings.space);
            });

            // The text must be ready before the horror runner starts working on it; the handler is
            // subscribed before waiting and removed afterward.
            yield return StartCoroutine(WaitForTextReady(balloon));

            // run
            yield return StartCoroutine(TextHorrorRuner.Run(textComponent, horrorSettings));

            yield return StartCoroutine(WaitForBalloonHidden());

            Singleton<MessageFacade>.Instance.LetteringRoutine = lettering;
            // Clear removes every output filter on the balloon, not only the monospace one added
            // here.
            balloon.TextOutputFilters.Clear();
        }

        IEnumerator WaitForTextReady(BalloonMessageController balloon)
        {
            bool ready = false;

            Action<string> onTextReady = (string s) =>
            {
                ready = true;
            };

            balloon.OnTextReady += onTextReady;
            yield return new WaitUntil(() => ready);
            balloon.OnTextReady -= onTextReady;
        }

        IEnumerator WaitForBalloonHidden()
        {
            bool ready = false;

            Action onBalloonHidden = () =>
            {
                ready = true;
            };

            MessageFacade.OnBalloonHidden += onBalloonHidden;
            yield return new WaitUntil(() => ready);
            MessageFacade.OnBalloonHidden -= onBalloonHidden;
        }

        [EventCallable(null)]
        IEnumerator ScreamEffect()
        {
            // dummy letter
            CoroutineSteps lettering = Singleton<MessageFacade>.Instance.LetteringRoutine;
            // Scream installs an empty CoroutineSteps rather than the single-step dummy used by
            // the horror effect.
            Singleton<MessageFacade>.Instance.LetteringRoutine = new CoroutineSteps();

            textComponent.fontSize *= 2f;

            yield return new WaitForSeconds(0.1f);
            Transform content = balloon.transform.Find("Content");

            // The first copy is not awaited; the second starts 0.2 s later and is awaited, so the
            // two expanding backgrounds overlap.
            StartCoroutine(
                DuplicateBalloonBackground(content)
            );

            yield return new WaitForSeconds(0.2f);

            yield return StartCoroutine(
                DuplicateBalloonBackground(content)
            );

            Singleton<MessageFacade>.Instance.LetteringRoutine = lettering;
        }

        [EventCallable(null)]
        IEnumerator WhisperEffect()
        {
            textComponent.fontSize *= 0.5f;
            // Dark grey text at 80/255 per channel, on a light grey background of 194/255.
            textComponent.color = new Color(80f / 255f, 80f / 255f, 80f / 255f);
            SetBackgroundColor(new Color(194f / 255f, 194f / 255f, 194f / 255f), new Color(0, 0, 0));
            yield return null;
        }

        [EventCallable(null)]
        IEnumerator ResetBalloonEffects()
        {
            textComponent.fontSize = defaultFontSize;
            textComponent.color = defaultFontColor;
            // Restores a white background with a black shadow, whatever effect was applied before.
            SetBackgroundColor(new Color(1f, 1f, 1f), new Color(0, 0, 0));
            TextHorrorRuner.Reset(textComponent);
            yield return null;
        }

        void SetBackgroundColor(Color color, Color shadowColor)
        {
            foreach (Image image in balloon.GetComponentsInChildren<Image>(true)) {
                // Images whose object name contains "Shadow" get the shadow colour, and every
                // other image, including inactive ones, gets the main colour.
                if (image.gameObject.name.Contains("Shadow"))
                    image.color = shadowColor;
                else
                    image.color = color;
            }
        }

        IEnumerator DuplicateBalloonBackground(Transform subject)
        {
            // duplicate background
            Transform clone = Instantiate(subject, balloon.transform);
            // Sibling index 0 draws the copy behind the balloon's other children.
            clone.SetSiblingIndex(0);

            CanvasGroup group = clone.gameObject.AddComponent<CanvasGroup>();
            clone.DOScale(1.2f, 0.5f);
            // The copy grows to 1.2x while fading out over 0.5 s, and is destroyed 0.1 s after the
            // fade completes.
            yield return group.DOFade(0, 0.5f).WaitForCompletion();

            Destroy(clone.gameObject, 0.1f);
        }
    }
}
