/*
 * Applies one Alpha multiplier to every child sprite renderer and light, scaling each against the
 * value it had in Awake. The original alphas and intensities are captured once, so the multiplier
 * never compounds across frames, and children added after Awake are ignored. For example, a
 * renderer alpha of 0.8 with Alpha 0.5 gives 0.4 on every frame.
 */
using System.Linq;
using UnityEngine;

namespace Game.Gameplay
{
    public class LightBlender : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float Alpha = 1;

        private SpriteRenderer[] renderers;
        private Light[] lights;

        private float[] lightsValues;
        private float[] renderersValues;

        private void Awake()
        {
            renderers = GetComponentsInChildren<SpriteRenderer>();
            lights = GetComponentsInChildren<Light>();

            lightsValues = lights.Select(l => l.intensity).ToArray();
            renderersValues = renderers.Select(r => r.color.a).ToArray();
        }

        private void LateUpdate()
        {
            for (var i = 0; i < renderers.Length; ++i)
            {
                var color = renderers[i].color;
                color.a = renderersValues[i] * Alpha;
                renderers[i].color = color;
            }
            for (var i = 0; i < lights.Length; ++i)
            {
                lights[i].intensity = lightsValues[i] * Alpha;
            }
        }
    }
}
