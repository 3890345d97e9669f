/*
 * Runs the carillon puzzle's screen transitions, chosen by name: intro, ready, outro and exit.
 * Each one is a coroutine that chains DOTween tweens, animator states and sounds, and waits on the
 * steps that must finish before the next one starts. The outro reads the grid size from the shared
 * CarillonService to flip the tiles in diagonal waves. The forest brambles play only while a
 * game-state condition holds.
 */
using System;

using MimeDex.EventSystem;
using MimeDex.Extensions;
using System.Collections;

using Game.Effects.PostProcessing;
using Game.Utilities;

using DG;
using DG.Tweening;

using UnityEngine;
using UnityEngine.Audio;

using UnityObject = UnityEngine.Object;
using Game.Utilities.StateX;

namespace Game.Songs.Mother.Minigame
{
    /// <summary>
    /// Pairs a renderer with the alpha it fades to at the end of the intro. Exit and outro fade it
    /// back to 0.
    /// </summary>
    [System.Serializable]
    public class FadeableRenderer
    {
        public SpriteRenderer renderer;
        public float value;
    }

    public class CarillonAnimator : MonoBehaviour, IPlayableAnimator
    {
        /// <summary>
        /// Registers or fetches the shared service through StateManager when the component is
        /// constructed. Only Grid.Width and Grid.Height are read here.
        /// </summary>
        private readonly CarillonService service = StateManager.Put<CarillonService>();

        /// <summary>
        /// Condition string checked by canShowForest to decide whether the bramble animations play.
        /// </summary>
        [Header("Forest Version")]
        [SerializeField, EventCondition(EvaluationTypes.Conditional)]
        protected string forestConditional = "S[707]";

        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected SpriteRenderer fullBlack;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Animator coverAnimator;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Transform drawer;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected SpriteRenderer background;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Transform content;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Transform box;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Transform goals;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected SpriteRenderer outcome;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected SpriteRenderer blackCover;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected CanvasGroup ui;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Animator clockAnimator;

        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Animator rightBramble;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Animator leftBottomBramble;
        [SerializeField, Required("$name$ is <b>required</b>.")]
        protected Animator leftTopBramble;

        [Header("Parameters:")]
        [SerializeField]
        protected float drawerMovement = -5.4f;

        [Header("Intro Sounds")]
        [SerializeField] protected AudioInfo lidSound;
        [SerializeField] protected AudioInfo drawerSound;

        [Header("Outro Sounds")]
        [SerializeField] protected AudioInfo victorySound;
        [SerializeField] protected AudioInfo tileReunionSound;
        [SerializeField] protected AudioInfo tileFlipSound;
        [SerializeField] protected AudioInfo clockSound;

        [Space]
        [SerializeField] protected FadeableRenderer[] fadeables;

        [Header("Outro Sprites")]
        [SerializeField]
        protected Sprite[] clockBackgroundSprites;

        /// <summary>
        /// Parsed again on every access rather than cached, so a condition change between intro and
        /// exit takes effect.
        /// </summary>
        private bool canShowForest => ConditionParser.ParseExpression(forestConditional);

        private void Awake()
        {
            // Debounce keeps the many flips of one wave from stacking into overlapping sounds.
            this.tileFlipSound.DebounceTime = 0.05f;
        }

        /// <summary>
        /// Fire-and-forget wrapper. Callers that must wait should yield on PlayAndWait instead.
        /// </summary>
        public void Play(string animationName)
        {
            StartCoroutine(this.PlayAndWait(animationName));
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            // An unknown name matches no case, and the coroutine ends at once without any effect.
            switch (animationName)
            {
                case "intro":
                    yield return StartCoroutine(this.StartIntro());
                    break;

                case "ready":
                    yield return StartCoroutine(this.StartReady());
                    break;

                case "outro":
                    yield return StartCoroutine(this.StartOutro());
                    break;

                case "exit":
                    yield return StartCoroutine(this.StartExit());
                    break;
            }
        }

        private IEnumerator StartIntro()
        {
            // The blur runs on a global object and is not awaited, so it proceeds alongside the
            // fades below.
            GlobalBehaviour<BackgroundBlurEffect>.Instance.StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.StartBlur(0.5F));
            yield return fullBlack.DOFade(0.3f, 0.5f).WaitForCompletion();
            yield return background.DOFade(1f, 0.5f).WaitForCompletion();

            // Slides the content up to local Y 0. Exit later moves it back down to -12.
            yield return content.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutQuad).WaitForCompletion();
            
            if (canShowForest)
            {
                this.rightBramble.Play("Brambles3_Grow");
                this.leftBottomBramble.Play("Brambles2_Grow");
            }

            lidSound.Play();

            // The drawer sound and drawer movement wait until the lid animation finishes.
            yield return StartCoroutine(coverAnimator.PlayAndWait("intro"));

            drawerSound.Play();

            if (canShowForest)
            {
                // Delays the third bramble by 0.5 s so it grows while the drawer is moving.
                this.Invoke(() =>
                {
                    this.leftTopBramble.Play("Brambles1_Grow");
                }, 0.5f);
            }
            
            yield return drawer.DOMoveX(drawerMovement, 0.6f).SetRelative().SetEase(Ease.InOutQuad).WaitForCompletion();
            
            // These fades are not awaited, so the intro coroutine ends while they are still
            // running.
            foreach (var fadeable in fadeables)
                fadeable.renderer.DOFade(fadeable.value, 0.5f);

        }

        private IEnumerator StartReady()
        {
            yield return ui.DOFade(1f, 0.5f).WaitForCompletion();
            // Input is enabled only after the UI is fully visible.
            ui.interactable = true;
        }

        private IEnumerator StartExit()
        {
            if (canShowForest)
            {
                this.rightBramble.Play("Brambles3_Grow_Reverse");
                this.leftBottomBramble.Play("Brambles2_Grow_Reverse");
                this.leftTopBramble.Play("Brambles1_Grow_Reverse");
            }

            // Input is disabled before the fade so the puzzle cannot be touched while it hides.
            ui.interactable = false;
            foreach (var fadeable in fadeables)
                fadeable.renderer.DOFade(0, 0.5f);
            yield return ui.DOFade(0f, 0.5f).WaitForCompletion();

            drawerSound.Play();

            // Moves the drawer by the negated offset, undoing the intro's move.
            yield return drawer.DOMoveX(-drawerMovement, 0.6f).SetRelative().SetEase(Ease.InOutQuad).WaitForCompletion();
            yield return content.DOLocalMoveY(-12, 0.5f).SetEase(Ease.InQuad).WaitForCompletion();

            yield return background.DOFade(0f, 0.5f).WaitForCompletion();
            GlobalBehaviour<BackgroundBlurEffect>.Instance.StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.EndBlur(0.5f));
            yield return fullBlack.DOFade(0f, 0.5f).WaitForCompletion();
        }

        private IEnumerator StartOutro()
        {
            victorySound.Play();

            if (canShowForest)
            {
                this.rightBramble.Play("Brambles3_Grow_Reverse");
                this.leftBottomBramble.Play("Brambles2_Grow_Reverse");
                this.leftTopBramble.Play("Brambles1_Grow_Reverse");
            }

            ui.interactable = false;
            foreach (var fadeable in fadeables)
                fadeable.renderer.DOFade(0, 0.5f);
            yield return ui.DOFade(0f, 0.5f).WaitForCompletion();

            // Finds the grid layout as the parent of the first gear controller found in the
            // children. This needs at least one GridGearController under this object.
            var grid = GetComponentInChildren<GridGearController>().transform.parent.GetComponent<SpritesGridLayout>();
            // Disabling the sorting group and raising every sprite's order by 200, inactive ones
            // included, draws the tiles above the black cover that fades in next.
            grid.GetComponent<UnityEngine.Rendering.SortingGroup>().enabled = false;
            var gridGears = grid.GetComponentsInChildren<GridGearController>();
            foreach (var sprite in grid.GetComponentsInChildren<SpriteRenderer>(true))
            {
                sprite.sortingOrder = sprite.sortingOrder + 200;
            }

            foreach (var gridGear in gridGears)
            {
                gridGear.PrepareForResult();
            }
            
            drawerSound.Play();

            // The drawer closes over 0.5 s here, faster than the 0.6 s used on exit.
            yield return drawer.DOMoveX(-drawerMovement, 0.5f).SetRelative().SetEase(Ease.InOutQuad).WaitForCompletion();
            blackCover.DOFade(0.8f, 1f);

            tileReunionSound.Play ();

            // Tweens the cell padding on all sides from its current left value to 0.35 over 0.5 s,
            // with an InBack ease, drawing the tiles together.
            DOTween.To(
                () => grid.CellsPadding.Left,
                value => grid.CellsPadding = Paddings.All(value),
                0.35f, 1f / 2f
            ).SetEase(Ease.InBack);

            // The one-second wait covers the padding tween and the black cover fade before the box
            // contents fade out.
            yield return new WaitForSeconds(1f);

            foreach (var sprite in box.GetComponentsInChildren<SpriteRenderer>())
            {
                sprite.DOFade(0, 0.5f);
            }

            foreach (var goal in box.GetComponentsInChildren<GoalController>())
            {
                goal.Hide();
            }

            // A 180-degree flip brings the back face forward, and each tile shows the clock
            // background sprite that shares its index.
            yield return StartCoroutine(this.AnimateFlipTiles(gridGears, 180f, clockBackgroundSprites));

            yield return new WaitForSeconds(1);

            clockSound.Play();
            yield return StartCoroutine(this.clockAnimator.PlayAndWait("ClockAppear"));

            // Results are hidden only after the clock animation finishes.
            foreach (var gear in gridGears)
            {
                gear.HideResult();
            }

            yield return new WaitForSeconds(0.5f);

            background.DOFade(0f, 0.3f);
            blackCover.DOFade(0f, 1f);

            GlobalBehaviour<BackgroundBlurEffect>.Instance.StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.EndBlur(0.5f));
            yield return fullBlack.DOFade(0f, 0.5f).WaitForCompletion();
        }

        /// <summary>
        /// Flips every tile in diagonal waves spaced 0.2 s times speedMultiplier apart, so a larger
        /// multiplier slows the flips. Each tile's rotation is started without waiting for it, and
        /// the method returns once the last wave is launched.
        /// </summary>
        private IEnumerator AnimateFlipTiles(GridGearController[] gridGears, float angle, Sprite[] spritesPool, float speedMultiplier = 1f)
        {
            // Sum of column and row indices, from the largest down to 0; a 3x3 grid gives waves 4
            // to 0.
            int max = service.Grid.Width + service.Grid.Height - 2;
            while (max >= 0)
            {
                // i walks the columns in mirrored order, and j is the row that puts the cell on
                // the current diagonal. Cells whose row falls outside the grid are skipped.
                for (int i = 0; i <= max && i < service.Grid.Width; i++)
                {
                    int j = max - i;
                    if (j < service.Grid.Height)
                    {
                        // The index is row-major with the column mirrored. On a 3x3 grid the first
                        // wave (max 4) flips only i 2, j 2, which is index 6, and the last wave
                        // (max 0) flips index 2. gridGears and spritesPool therefore need at least
                        // Width times Height entries in that order.
                        var idx = (service.Grid.Width - i - 1) + (j * service.Grid.Width);
                        var gear = gridGears[idx];
                        tileFlipSound.Play();
                        // A null pool passes a null sprite to ShowResult.
                        Sprite sprite = spritesPool != null ? spritesPool[idx] : null;
                        this.StartCoroutine(this.RotateAndTransform(gear, angle, speedMultiplier, sprite));
                    }
                }
                yield return new WaitForSeconds(0.2f * speedMultiplier);
                max--;
            }
        }

        private IEnumerator RotateAndTransform(GridGearController gear, float angle, float speedMultiplier, Sprite sprite)
        {
            Transform t = gear.transform;
            // Adds the angle around the local X axis, over 0.5 s times speedMultiplier.
            t.DORotate(Vector2.right * angle, 0.5f * speedMultiplier, RotateMode.LocalAxisAdd).SetEase(Ease.InQuad);
            // Waits frame by frame until the world rotation is within tolerance of 90 degrees
            // about X, when the tile is edge-on. The absolute value treats q and -q as the same
            // rotation. Swapping the sprite at that point hides the change.
            while (Mathf.Abs(Quaternion.Dot(t.rotation, Quaternion.Euler(90, 0, 0))) < 0.99)
            {
                yield return 0;
            }

            gear.ShowResult(sprite);
        }
    }
}
