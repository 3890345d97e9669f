/*
 * Settings for a radial blur rendered by RadialBlurRenderer after the post-processing stack. They
 * cover a blur radius in 0–1, an iteration count from 2 to 30, and a center whose X and Y are each
 * in 0–1 and default to 0.5.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
namespace XPostProcessing
{
    [Serializable]
    [PostProcess(typeof(RadialBlurRenderer), PostProcessEvent.AfterStack, "X-PostProcessing/Blur/RadialBlur/RadialBlurV1")]
    public class RadialBlur : PostProcessEffectSettings
    {
        [Range(0f, 1)]
        public FloatParameter BlurRadius = new FloatParameter { value = 0.6f };

        [Range(2f, 30)]
        public IntParameter Iteration = new IntParameter { value = 10 };

        [Range(0f, 1)]
        public FloatParameter RadialCenterX = new FloatParameter { value = 0.5f };
        [Range(0f, 1)]
        public FloatParameter RadialCenterY = new FloatParameter { value = 0.5f };

    }
}
