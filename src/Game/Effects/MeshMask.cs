/*
 * Each frame copies the stored sorting layer and order onto a front and a back renderer and writes
 * cutoff into both renderers' _Cutoff. SetFront and SetBack change the stored values and apply
 * them at once; MeshMaskLinkToRenderer uses them to bracket another renderer. Runs in edit mode
 * too, so inspector changes show without playing.
 */
using UnityEngine;

namespace Game.Effects
{
    /// <summary>
    /// Helps to mask foreground and background sorting layers
    /// </summary>
    [ExecuteAlways]
    public class MeshMask : MonoBehaviour
    {
        /// <summary>
        /// Either renderer may be left empty; Update skips the one that is missing.
        /// </summary>
        [SerializeField] protected Renderer frontRenderer;
        [SerializeField] protected Renderer backRenderer;

        [Header("Front")]
        [SerializeField] [SortingLayerName] protected string frontSortingLayerName;
        [SerializeField] protected int frontSortingOrder;

        [Header("Back")]
        [SerializeField] [SortingLayerName] protected string backSortingLayerName;
        [SerializeField] protected int backSortingOrder;

        /// <summary>
        /// Written to _Cutoff on both renderers and kept between 0 and 1 in the inspector.
        /// </summary>
        [SerializeField] [Range(0f, 1f)] protected float cutoff;


        private void Update()
        {
            if(backRenderer != null)
            {
                backRenderer.sortingLayerName = backSortingLayerName;
                backRenderer.sortingOrder = backSortingOrder;
                SetCutoff(backRenderer);
            }

            if(frontRenderer != null)
            {
                frontRenderer.sortingLayerName = frontSortingLayerName;
                frontRenderer.sortingOrder = frontSortingOrder;
                SetCutoff(frontRenderer);
            }
        }

        public void SetFront(string layerName, int sortingOrder)
        {
            frontSortingLayerName = layerName;
            frontSortingOrder = sortingOrder;
            // Calling Update directly makes the new layer and order take effect now instead of on
            // the next frame.
            Update();
        }

        public void SetBack(string layerName, int sortingOrder)
        {
            backSortingLayerName = layerName;
            backSortingOrder = sortingOrder;
            Update();
        }

        void SetCutoff(Renderer renderer)
        {
            // GetPropertyBlock fills the new block with the renderer's existing overrides, so only
            // _Cutoff changes and the renderer's other properties are kept.
            MaterialPropertyBlock props = new MaterialPropertyBlock();

            renderer.GetPropertyBlock(props);
            props.SetFloat("_Cutoff", cutoff);
            renderer.SetPropertyBlock(props);
        }
    }
}
