/*
 * Passes textureRamp to the inherited material as _RampTex and blits each rendered frame through
 * that material, also in edit mode.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{

    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Color Adjustments/Color Correction (Ramp)")]
    public class ColorCorrectionRamp : ImageEffectBase
    {
        public Texture textureRamp;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {

            material.SetTexture("_RampTex", textureRamp);
            Graphics.Blit(source, destination, material);
        }
    }
}
