/*
 * Applies one shared alpha to every SpriteRenderer in the hierarchy, its own included, on each
 * LateUpdate and also in edit mode. On enable it also sets up any SpriteMask found on those
 * renderers: the mask takes the renderer's sprite, and its range runs from just below the group's
 * lowest order to just below that renderer's order. The renderer list is gathered only on enable.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Game.Gameplay
{
    [ExecuteAlways]
    public class SpriteAlphaGroup : MonoBehaviour, IAlphaBlendable, IComponent
    {

        [SerializeField, Range(0f, 1f)] protected float alpha;
        private SpriteRenderer[] _renderers;
        public float Alpha
        {
            get { return alpha; }
            set
            {
                // The setter only stores the value, which is not clamped (Range limits only the
                // inspector); renderers pick it up at the next LateUpdate.
                alpha = value;
            } 
        }

        private void OnEnable()
        {
            _renderers = GetComponentsInChildren<SpriteRenderer>();
            UpdateAlpha();
            UpdateMasks();
        }

        private void LateUpdate()
        {
            UpdateAlpha();
        }

        private void UpdateMasks()
        {
            if (_renderers == null || _renderers.Length == 0) return;
            
            // For example, with orders 3, 5 and 8, a mask on the renderer at 8 gets back order 2
            // and front order 7, which covers the group's sprites below it.
            int minOrdering = _renderers.Min(r => r.sortingOrder);
            for (int i = _renderers.Length - 1; i >= 0; i--)
            {
                var r = _renderers[i];
                if (r.TryGetComponent<SpriteMask>(out var mask))
                {
                    mask.sprite = r.sprite;
                    mask.backSortingOrder = minOrdering - 1;
                    mask.frontSortingOrder = r.sortingOrder - 1;
                }
            }
        }
        
        private void UpdateAlpha()
        {
            if (_renderers == null) return;
            for (int i = _renderers.Length - 1; i >= 0; i--)
            {
                var r = _renderers[i];
                // Keeps each renderer's RGB and replaces only its alpha.
                r.color = new Color(r.color.r, r.color.g, r.color.b, alpha);
            }
        }

        GameObject IComponent.gameObject => gameObject;

        Coroutine IComponent.StartCoroutine(IEnumerator enumerator) => StartCoroutine(enumerator);
    }
}
