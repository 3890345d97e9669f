/*
 * Rescales the object every frame, in edit mode too, so its renderer's on-screen height stays
 * baseScale times the screen height regardless of depth. The screen height of the bounds is
 * divided by the current y scale to get the height per unit of scale, and the new uniform scale is
 * derived from that.
 */
using UnityEngine;
using DG.Tweening;

namespace Game.Gameplay
{
    [ExecuteAlways]
    [RequireComponent(typeof(Renderer))]
    public class ZSizeCompensation : MonoBehaviour
    {
        [SerializeField]
        protected float baseScale = 1.05f;

        private Renderer _renderer;


        private void Awake()
        {
            _renderer = GetComponent<Renderer>();
        }

        private void Update()
        {
            var zero = Camera.main.WorldToScreenPoint(_renderer.bounds.min);
            var one = (Camera.main.WorldToScreenPoint(_renderer.bounds.max) - zero) / transform.localScale.y;
            // For example, 200 px per unit of scale on a 1000 px screen gives 1 / 0.2 = 5, times
            // 1.05.
            transform.localScale = Vector3.one * (1f / (one.y / Screen.height)) * baseScale;
        }
    }
}
