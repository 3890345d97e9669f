/*
 * Plays a sequence of layered scenes in a panel anchored next to a subject. Execute moves the
 * camera near the subject, anchors the panel with the group's offset, runs OnStart, plays each
 * scene in order and runs OnEnd. A scene fades out its removed layers and fades in its additions.
 * It then either waits its Time or runs an interaction that blurs the background, enlarges the
 * panel and waits for OnClickSelected or OnClickClose. Layers faded out during a scene are
 * destroyed when that scene ends.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MimeDex.Extensions;
using Game.Audio;
using Game.Effects.PostProcessing;
using Game.UI;
using Game.Utilities;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Songs.Children
{
    public class ScenesAnimator : MonoBehaviour, IAddressableCallable
    {
        [SerializeField] protected GameObject LayerPrefab;
        [SerializeField] protected AudioClip RipSound;

        [Header("References")] [SerializeField]
        protected AnchorUIToWorld Anchor;

        [SerializeField] protected CanvasGroup CanvasGroup;
        [SerializeField] protected Transform Parent;
        [SerializeField] protected Image CloseButton;
        [SerializeField] protected Image BackgroundImage;
        [SerializeField] protected Image TabImage;

        [SerializeField] protected string TranslationKey = "TownSquare/D1/Ball/Ball_tutorial_d002_b003";

        [Header("Events")]
        [SerializeField] protected UnityEventSequence OnStart;
        [SerializeField] protected UnityEventSequence OnEnd;
        [SerializeField] protected UnityEventSequence OnInteractionStarted;
        [SerializeField] protected UnityEventSequence OnInteractionEnded;

        private readonly Dictionary<int, Image> Layers = new Dictionary<int, Image>();
        private readonly List<GameObject> toBeDeleted = new List<GameObject>(10);
        /// <summary>
        /// Set by the two click handlers and polled by the interaction wait in NextSceneRoutine.
        /// </summary>
        private InteractionStatus interactionStatus;
        
        public enum InteractionStatus
        {
            None,
            Select,
            Close,
        }

        private void Awake()
        {
            // The panel starts invisible and ignores input; interaction scenes turn input on.
            CanvasGroup.alpha = 0f;
            CanvasGroup.interactable = false;
            CanvasGroup.blocksRaycasts = false;
        }

        public void OnClickSelected()
        {
            interactionStatus = InteractionStatus.Select;
        }

        public void OnClickClose()
        {
            interactionStatus = InteractionStatus.Close;
        }
        
        public IEnumerator Execute(IDictionary<string, Object> parameters = null)
        {
            // Both "scenes" and "subject" entries must be present, so the default null parameters
            // cannot be used here.
            var group = parameters["scenes"] as SceneGroup;
            var subject = parameters["subject"] as GameObject;

            // Example: a subject at (3, 1) with CameraZ -5 sends the camera to (4, 3, -5).
            yield return StartCoroutine(CameraFollow.Instance.MoveTo(new Vector3(subject.transform.position.x + 1, subject.transform.position.y + 2, group.CameraZ)));
            Anchor.Offset = group.Offset;
            Anchor.SetSubject(subject, default);
            yield return StartCoroutine(OnStart.Invoke());
            for (var i = 0; i < group.Scenes.Length; i++)
            {
                yield return StartCoroutine(NextSceneRoutine(group.Scenes[i]));
            }
            yield return StartCoroutine(OnEnd.Invoke());
        }

        /// <summary>
        /// Destroys every layer still tracked and empties the dictionary; the null checks skip
        /// images that are already destroyed.
        /// </summary>
        public void Clear()
        {
            foreach (var layer in Layers)
            {
                if (layer.Value != null && layer.Value.gameObject != null)
                {
                    Destroy(layer.Value.gameObject);
                }
            }

            Layers.Clear();
        }

        private IEnumerator NextSceneRoutine(Scene scene)
        {
            // Emptied for each scene so that only this scene's faded layers are destroyed at its
            // end.
            toBeDeleted.Clear();
            
            // Removals run before additions, so a layer number that is both removed and added is
            // dropped from Layers first and then added fresh.
            HideOldLayers(scene);
            AddNewLayers(scene);

            if (scene.HasInteraction)
            {
                // The anchor is turned off so the panel stops following the subject and can be
                // moved and scaled by the tweens below.
                Anchor.enabled = false;
                var rectTransform = Anchor.GetComponent<RectTransform>();
                yield return new WaitForSeconds(1f);

                AudioManager.Instance.PlaySound(RipSound);
                
                yield return StartCoroutine(OnInteractionStarted.Invoke());

                TabImage.DOFade(0, 1);
                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(BackgroundBlurEffect.Instance.StartBlur(0.5f));

                // Not awaited: it runs alongside the 0.5 s position tween, so waiting on that
                // tween covers both.
                rectTransform.DOScale(1.3f, 0.5f).SetEase(Ease.InOutQuad).WaitForCompletion();
                yield return rectTransform.DOAnchorPos(new Vector2(0, -100), 0.5f).SetEase(Ease.InOutQuad).WaitForCompletion();
                rectTransform.DOScale(1.35f, 2f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
                CloseButton.DOFade(1f, 0.6f);
                
                if (scene.IsTutorial)
                {
                    var translation = LocalizationManager.GetTranslation(TranslationKey);
                    // The tutorial is started without waiting; the next line only waits until its
                    // status reaches Waiting.
                    StartCoroutine(TutorialManager.Instance.ShowOnScreen(translation, 0.5f, Vector2.zero, Vector2.one * 0.5f, GameEventBus.EventNames.InteractionBegin, Params.Put(
                        "textRadius", 0.05f,
                        "ignoreState", true
                    )));
                    yield return new WaitUntil(() => TutorialManager.Instance.Status == TutorialStatus.Waiting);
                }
                
                CanvasGroup.interactable = true;
                CanvasGroup.blocksRaycasts = true;
                CloseButton.gameObject.SetActive(true);

                CursorHelper.Instance.Show();
                CursorHelper.Instance.Reset();
                BDDRunner.Instance.IsInteractible = true;
                // Reset before the wait so that a click from an earlier scene cannot end it at
                // once.
                interactionStatus = InteractionStatus.None;
                yield return new WaitWhile(() => interactionStatus == InteractionStatus.None);
                BDDRunner.Instance.IsInteractible = false;

                CursorHelper.Instance.Hide();
                
                // Select dispatches InteractionBegin and falls through to the final cleanup. Close
                // ends the blur, cleans up and leaves early, yet Execute still goes on to the next
                // scene.
                if (interactionStatus == InteractionStatus.Select)
                {
                    GameEventBus.DispatchEvent(GameEventBus.EventNames.InteractionBegin);
                    yield return new WaitForSeconds(0.2f);
                }
                else
                {
                    yield return StartCoroutine(BackgroundBlurEffect.Instance.EndBlur(0.5f));
                    // Needed because yield break skips the cleanup at the end of the routine.
                    CleanupLayers();
                    yield break;
                }
            }
            else
            {
                yield return new WaitForSeconds(scene.Time);
            }

            CleanupLayers();
        }

        private void CleanupLayers()
        {
            foreach (var o in toBeDeleted)
            {
                Destroy(o);
            }
        }

        private void AddNewLayers(Scene scene)
        {
            foreach (var addition in scene.Additions)
            {
                // A replaced image is faded and scheduled for deletion, and its dictionary entry
                // is overwritten by the new layer.
                if (Layers.ContainsKey(addition.Layer))
                {
                    var remove = Layers[addition.Layer];
                    toBeDeleted.Add(remove.gameObject);
                    remove.DOFade(0, 1);
                }

                var obj = Instantiate(LayerPrefab, Parent);
                obj.GetComponent<DumbImageAnimator>().SetAnimable(addition);
                Layers[addition.Layer] = obj.GetComponent<Image>();
                Layers[addition.Layer].DOFade(1, 1);
            }
        }

        private void HideOldLayers(Scene scene)
        {
            foreach (var removal in scene.Removals)
            {
                // Unknown layer numbers are skipped silently; only an entry whose image is null or
                // destroyed logs a warning.
                if (!Layers.ContainsKey(removal))
                    continue;

                var remove = Layers[removal];
                if (remove == null)
                {
                    Debug.LogWarningFormat("No such layer {0}", removal);
                    continue;
                }

                toBeDeleted.Add(remove.gameObject);
                // Taken out of Layers so that later scenes and Clear no longer see it;
                // CleanupLayers destroys its object.
                Layers.Remove(removal);

                remove.DOFade(0, 1);
            }
        }
    }
}
