/*
 * Every LateUpdate limits the SpriteMask's custom range to the linked renderer's sorting slot, on
 * that renderer's layer: back one order below and front one above. For example, order 5 gives 4
 * and 6. Runs in edit mode too.
 */
using UnityEngine;

namespace Game.Effects
{
    [ExecuteAlways]
    [RequireComponent(typeof(SpriteMask))]
    public class SpriteMaskLinkToRenderer : MonoBehaviour
    {
        [SerializeField] protected Renderer Renderer;

        SpriteMask spriteMask;
        
        void Awake()
        {
            spriteMask = GetComponent<SpriteMask>();
        }

        void LateUpdate()
        {
            if (Renderer == null) return;

            spriteMask.isCustomRangeActive = true;

            spriteMask.backSortingLayerID = Renderer.sortingLayerID;
            spriteMask.backSortingOrder = Renderer.sortingOrder - 1;

            spriteMask.frontSortingLayerID = Renderer.sortingLayerID;
            spriteMask.frontSortingOrder = Renderer.sortingOrder + 1;
        }
    }
}
