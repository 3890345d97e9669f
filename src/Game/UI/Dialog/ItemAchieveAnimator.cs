/*
 * Flies this UI element from its current position towards a screen corner along cubic Bézier
 * curves while it shrinks and fades, then signals the non-diegetic camera and plays a collect
 * sound. The three Achieve coroutines differ only in the path and target name: upper left with
 * "item", upper right with "diary" and lower right with "song". Each path starts from the
 * element's anchored position and ends at screen points converted into local coordinates of the
 * element's rectangle through the parent canvas's camera. GetPoint maps a progress value from 0 to
 * 1 onto the path.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.Utilities;
using Game.Audio;

namespace Game.UI.Dialog
{
    public class ItemAchieveAnimator : MonoBehaviour
    {
        [SerializeField] protected AudioInfo collectSound;

        const float ANIMATION_TIME = 0.6f;

        RectTransform rectTransform;

        Canvas canvas;

        /// <summary>
        /// Camera used for the screen-to-local conversion. It is the worldCamera of the parent
        /// canvas that Awake looked up, so Awake must run before any path is built.
        /// </summary>
        Camera CurrentCamera
        {
            get
            {
                return canvas.worldCamera;
            }
        }


        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();
        }

        IEnumerator AchieveItem()
        {
            yield return StartCoroutine(AnimatePoints(GetUpperLeftPoints(), "item"));
        }

        IEnumerator AchieveNoteOrCollectible()
        {
            yield return StartCoroutine(AnimatePoints(GetUpperRightPoints(), "diary"));
        }

        IEnumerator AchieveSong()
        {
            yield return StartCoroutine(AnimatePoints(GetLowerRightPoints(), "song"));
        }

        /// <summary>
        /// Restores full opacity and normal scale after an animation has faded and shrunk the
        /// element.
        /// </summary>
        void Reset()
        {
            rectTransform.GetComponent<Image>().color = Color.white;
            rectTransform.localScale = Vector3.one;
        }

        IEnumerator AnimatePoints(Vector2[] points, string target)
        {
            // Three CAMERA_NO_DIGETIC dispatches frame the animation: "active" true at the start,
            // true with the target name once the flight ends, and false after the sound and
            // delays.
            GameEventBus.DispatchEvent(
                GameEventBus.EventNames.CAMERA_NO_DIGETIC,
                Params.Put(
                    "active", true
                )
            );
            // The fade starts at 80% of the 0.6 s run (0.48 s) and lasts 0.12 s, so it reaches
            // zero as the flight ends. The scale tween to 0.5 runs alongside for the full 0.6 s.
            rectTransform.GetComponent<Image>().DOFade(0, ANIMATION_TIME / 5).SetDelay(0.8f * ANIMATION_TIME).SetEase(Ease.Linear);
            rectTransform.DOScale(0.5f, ANIMATION_TIME).SetEase(Ease.InCubic);
            float timer = 0;
            // A linear tween moves a local progress value from 0 to 1, and each step places the
            // element at the matching point on the path. WaitForCompletion holds the coroutine
            // until the flight has finished.
            yield return DOTween.To(() => timer, v =>
            {
                timer = v;
                rectTransform.anchoredPosition = GetPoint(points, timer);
            }, 1, ANIMATION_TIME).SetEase(Ease.Linear).WaitForCompletion();

            GameEventBus.DispatchEvent(
                GameEventBus.EventNames.CAMERA_NO_DIGETIC,
                Params.Put(
                    "active", true,
                    "animate", target
                )
            );
            // The sound plays 0.25 s after the target signal, and the camera is released 0.5 s
            // after that.
            yield return new WaitForSeconds(0.25f);
            collectSound.Play();
            yield return new WaitForSeconds(0.5f);
            GameEventBus.DispatchEvent(
                GameEventBus.EventNames.CAMERA_NO_DIGETIC,
                Params.Put(
                    "active", false
                )
            );
        }

        Vector2[] GetUpperLeftPoints()
        {
            List<Vector2> path = new List<Vector2>();

            // The four points make one cubic curve: the start, a control point offset from it, a
            // second control point at a fraction of the screen, and an endpoint at a screen corner
            // shifted 80 along x. The two-argument AddPoint adds an offset of (1, 1).
            path.Add(rectTransform.anchoredPosition);
            path.Add(
                rectTransform.anchoredPosition + new Vector2(-100, -30)
            );
            AddPoint(path, new Vector2(Screen.width * 0.2f, Screen.height * 0.6f));
            AddPoint(path, new Vector2(0, Screen.height), new Vector2(80, 0));
            return path.ToArray();
        }

        Vector2[] GetUpperRightPoints()
        {
            List<Vector2> path = new List<Vector2>();

            path.Add(rectTransform.anchoredPosition);
            path.Add(
                rectTransform.anchoredPosition + new Vector2(100, -30)
            );
            AddPoint(path, new Vector2(Screen.width * 0.8f, Screen.height * 0.6f));
            AddPoint(path, new Vector2(Screen.width, Screen.height), new Vector2(-80, 0));
            return path.ToArray();
        }

        Vector2[] GetLowerRightPoints()
        {
            List<Vector2> path = new List<Vector2>();

            path.Add(rectTransform.anchoredPosition);
            path.Add(
                rectTransform.anchoredPosition + new Vector2(100, -30)
            );
            AddPoint(path, new Vector2(Screen.width * 0.8f, Screen.height * 0.4f));
            AddPoint(path, new Vector2(Screen.width, 0), new Vector2(80, 0));
            return path.ToArray();
        }

        private void AddPoint(List<Vector2> path, Vector2 vector2)
        {
            AddPoint(path, vector2, Vector2.one);
        }

        private void AddPoint(List<Vector2> path, Vector2 vector2, Vector2 offset)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                rectTransform, vector2, CurrentCamera, out Vector2 localPoint
            );
            path.Add(
                localPoint + offset
            );
        }

        /// <summary>
        /// Maps progress t onto a chain of cubic curves that share endpoints, where curve k uses
        /// points 3k to 3k+3. With 7 points there are 2 curves: t = 0.75 scales to 1.5, which gives
        /// start index 3 and a local t of 0.5. For t at or above 1, the last curve is used with t =
        /// 1, so the index never runs past the array. At least 4 points are required.
        /// </summary>
        public Vector3 GetPoint (Vector2[] points, float t)
        {
            int i;
            if (t >= 1f)
            {
                t = 1f;
                i = points.Length - 4;
            }
            else
            {
                t = Mathf.Clamp01(t) * CurveCount(points);
                i = (int)t;
                t -= i;
                i *= 3;
            }
            return Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t);
        }

        public int CurveCount (Vector2[] points)
        {
            // Each curve after the first adds three points: 4 points make 1 curve and 7 make 2.
            // Points beyond a multiple of three plus one are not used.
            return (points.Length - 1) / 3;
        }
    }
}
