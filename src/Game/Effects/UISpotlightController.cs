/*
 * Passes up to four spotlight vectors to a per-object copy of a UI Image's material as _Params,
 * with the count as _ParamsLength.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Effects
{
    [RequireComponent(typeof(Image))]
    public class UISpotlightController : MonoBehaviour
    {
        private const int MAXSIZE = 4;

        private Image _renderer;
        private Vector4[] parameters = new Vector4[MAXSIZE];

        private void Awake()
        {
            _renderer = GetComponent<Image>();
            // The material is copied so that setting parameters leaves other images that share it
            // untouched.
            _renderer.material = Instantiate(_renderer.material);
        }

        public void SetParams(Vector4[] spotlights)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                // Slots past spotlights.Length are zeroed and entries past the fourth are left
                // out; _ParamsLength below is set to the input length as given.
                parameters[i] = i < spotlights.Length ? spotlights[i] : Vector4.zero;
            }
            _renderer.material.SetVectorArray("_Params", parameters);
            _renderer.material.SetInt("_ParamsLength", spotlights.Length);
        }
    }
}
