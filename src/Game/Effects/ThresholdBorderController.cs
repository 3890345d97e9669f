using UnityEngine;

namespace Game.Effects
{
    /// <summary>
    /// Drives the shader's two-value threshold band and keeps the sprite mask cutoff at the band's
    /// upper value.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class ThresholdBorderController : MonoBehaviour
    {
        [SerializeField] protected SpriteMask mask = null;
        [SerializeField] [Range(0f, 1f)] protected float threshold = 0;
        [SerializeField] [Range(0f, 1f)] protected float minMaxDistance = 0;

        private Renderer _renderer;
        private MaterialPropertyBlock currentPropertyBlock;

        private void Start()
        {
            _renderer = GetComponent<Renderer>();
        }

        void Update()
        {
            UpdateThreshold();
        }

        /// <summary>
        /// Updates material properties
        /// </summary>
        void UpdateThreshold()
        {
            // Sprite mask is rendered prior to material rendering, and min threshold (threshold) may become larger during update,
            // which causes sprite mask to draw cutoffed result
            mask.alphaCutoff = threshold + minMaxDistance;
            // INIT PARAMS //
            currentPropertyBlock = new MaterialPropertyBlock();
            _renderer.GetPropertyBlock(currentPropertyBlock);

            // UPDATING //
            currentPropertyBlock.SetFloat("_MinThreshold", threshold);
            // The band width is minMaxDistance; threshold 0.3 and distance 0.2 give the band 0.3
            // to 0.5.
            currentPropertyBlock.SetFloat("_MaxThreshold", threshold + minMaxDistance);


            // APPLY //
            _renderer.SetPropertyBlock(currentPropertyBlock);
        }
    }
}
