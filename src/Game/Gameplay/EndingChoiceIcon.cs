/*
 * One choice button in the ending selection. Pointer down and up, or Submit press and release
 * while this icon is selected in joypad mode, raise the startPressing and stopPressing events that
 * drive the selection controller. The controller writes Alpha, Scale, ParticleColor and Shake each
 * frame. Update turns Shake into pivot jitter by walking a list of random points, computed in
 * Awake, whose distance from the centre grows with their index. Appear, Disappear, GetBigger and
 * Sing play the fade, scale and completion effects.
 */
using Game;
using Game.Utilities;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Coffee.UIExtensions;
using MimeDex.EventSystem;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Gameplay
{
    public class EndingChoiceIcon : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        protected CanvasGroup group;
        [SerializeField]
        protected RectTransform graphics;
        [SerializeField]
        protected UIParticle particles;
        [SerializeField]
        protected AudioInfo song;

        [Header("Events")]
        [SerializeField]
        protected UnityEvent startPressing;
        [SerializeField]
        protected UnityEvent stopPressing;

        public float Alpha {
            get => group.alpha;
            set => group.alpha = value;
        }

        public Color ParticleColor {
            get => particles.color;
            set {
                particles.color = value;
                // The particle object is active only while the colour's alpha is above epsilon, so
                // fully transparent particles are switched off.
                particles.gameObject.SetActive(particles.color.a > Mathf.Epsilon);
            }
        }

        public float Shake { get; set; }

        public bool Interactable {
            get => group.interactable;
            set => group.interactable = value;
        }

        public Vector3 Scale {
            get => rectTransform.localScale;
            set => rectTransform.localScale = value;
        }

        private RectTransform rectTransform;
        
        /// <summary>
        /// Two hundred pivot positions, filled once in Awake and indexed by Shake.
        /// </summary>
        private Vector2[] randomPoints;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();

            // set random points to shake
            randomPoints = new Vector2[200];
            float maxRadius = 0.05f;
            float radiusOffset = 0.01f;
            float totalRadius = maxRadius - radiusOffset;
            // circle
            for (int i = 0; i < randomPoints.Length; i++)
            {
                // The radius grows linearly from 0.01 toward 0.05, so point i uses 0.01 + i * 0.04
                // / 200 (i = 100 gives 0.03); subtracting from (0.5, 0.5) centres the points on
                // the middle pivot.
                randomPoints[i] = Vector2.one * 0.5f - RandomPointOnCircle(radiusOffset + i * (totalRadius / randomPoints.Length));
            }
        }

        public Tweener Appear(float delay = 0f)
        {
            return group.DOFade(1f, 1f).SetDelay(delay);
        }

        public Tweener Disappear(float delay = 0f)
        {
            return group.DOFade(0f, 1f).SetDelay(delay);
        }

        public void Select()
        {
            GetComponent<UnityEngine.UI.Button>().Select();
        }

        public void Sing()
        {
            // The song starts half a second after the Complete animation begins on the graphics.
            this.Invoke(() => {
                song.Play(null);
            }, 0.5f);

            graphics.GetComponent<Animator>().Play("Complete");
        }

        public void Disable()
        {
            // Turning off the animator and button along with interactability stops the icon from
            // responding after a choice is made.
            GetComponent<Animator>().enabled = false;
            GetComponent<UnityEngine.UI.Button>().enabled = false;
            Interactable = false;
        }

        public void GetBigger()
        {
            graphics.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            group.DOFade(0, 1f);
            // The graphics jump to 1.1x while the whole icon fades out over 1 s and scales to 3x
            // over 2 s.
            transform.DOScale(3, 2f);
        }

        private void Update() {
            UpdateControls();
            UpdateShake();
        }

        void UpdateControls()
        {
            if (IControl.Mode != IControl.Modes.Joypad)
                return;

            // Only the currently selected icon turns Submit into press and release events.
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != gameObject)
                return;

            if (IControl.Actions.Submit.WasPressed)
                startPressing.Invoke();

            if (IControl.Actions.Submit.WasReleased)
                stopPressing.Invoke();
        }

        void UpdateShake()
        {
            if (Shake == 0) {
                graphics.pivot = Vector2.one * 0.5f;
            }
            else {
                // Shake from 0 to 1 is mapped across the points; Shake 0.5 gives 0.5 * 199 = 99.5,
                // so lowerIndex is 99 and the pivot lies halfway to point 100. At Shake 1 the
                // index is 199, which has no successor, so the last point is used.
                int lowerIndex = (int)(Shake * (randomPoints.Length - 1));
                float scaledTime = Shake  * (randomPoints.Length - 1) - lowerIndex;
                
                if (lowerIndex + 1 < randomPoints.Length)
                    graphics.pivot = Vector2.Lerp(randomPoints[lowerIndex], randomPoints[lowerIndex + 1], scaledTime);
                else
                    graphics.pivot = randomPoints[lowerIndex];
            }
        }

        /// <summary>
        /// Generate random point on the circle of the given radius from radian
        /// </summary>
        public static Vector2 RandomPointOnCircle(float radius)
        {
            float radian = Random.Range(0, Mathf.PI * 2f);

            // move to 0, 0 as center
            float x = Mathf.Sin(radian) * radius;
            float y = Mathf.Cos(radian) * radius;

            return new Vector2(x, y);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            startPressing.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            stopPressing.Invoke();
        }
    }
}
