// Stand-in for DOTween Pro's DOTweenAnimation (outside code, not served): the inspector-built tween component. Its fields
// describe one tween of its object's transform or graphic, built when it wakes; it lists the live tweens of its object.
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>A tween set up in the inspector: made when the component wakes, paused unless it plays by itself.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>What the tween changes (None: no tween).</summary>
        public enum AnimationType
        {
            None,
            Move,
            LocalMove,
            Rotate,
            Scale,
            Fade
        }

        public AnimationType animationType;
        /// <summary>The end of a move, rotation (Euler angles) or scale.</summary>
        public Vector3 endValueV3;
        /// <summary>The end alpha of a fade.</summary>
        public float endValueFloat;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public string id = "";
        public bool autoPlay = true;
        public bool autoKill = true;

        void Awake()
        {
            Tween tween;
            switch (animationType)
            {
                case AnimationType.Move:
                    tween = transform.DOMove(endValueV3, duration);
                    break;
                case AnimationType.LocalMove:
                    tween = transform.DOLocalMove(endValueV3, duration);
                    break;
                case AnimationType.Rotate:
                    tween = transform.DORotate(endValueV3, duration);
                    break;
                case AnimationType.Scale:
                    tween = transform.DOScale(endValueV3, duration);
                    break;
                case AnimationType.Fade:
                    var graphic = GetComponent<Graphic>();
                    tween = graphic ? graphic.DOFade(endValueFloat, duration) : GetComponent<SpriteRenderer>().DOFade(endValueFloat, duration);
                    break;
                default:
                    return;
            }
            tween.SetEase(easeType).SetId(id);
            tween.autoKill = autoKill;
            tween.isPlaying = autoPlay;
        }

        public List<Tween> GetTweens()
            => DOTweenComponent.Tweens.Where(t => t.active && (ReferenceEquals(t.target, gameObject) || (t.target is Component c && c && c.gameObject == gameObject))).ToList();
    }
}
