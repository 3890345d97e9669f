using UnityEngine;

namespace Game.Effects
{
    [ExecuteAlways]
    [RequireComponent(typeof(SpriteMask))]
    public class SpriteMaskLinkToRenderer : MonoBehaviour
    {
        [SerializeField] protected Renderer Renderer;

        SpriteMask meshMask;
        
        void Awake()
        {
            meshMask = GetComponent<SpriteMask>();
        }

        /// <summary>
        /// After Update, so the mask range follows the renderer's final order for this frame.
        /// </summary>
        void LateUpdate()
        {
            if (Renderer == null) return;

            // The custom range must be on, or the back and front settings below are ignored.
            meshMask.isCustomRangeActive = true;

            meshMask.backSortingLayerID = Renderer.sortingLayerID;
            meshMask.backSortingOrder = Renderer.sortingOrder - 1;

            meshMask.frontSortingLayerID = Renderer.sortingLayerID;
            meshMask.frontSortingOrder = Renderer.sortingOrder + 1;
        }
    }
}
