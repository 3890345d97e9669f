/*
 * Binds one of RenderTextureProvider's textures to a named texture property on a UI graphic's
 * material. The binding is refreshed when the provider announces a new texture for that index and
 * cleared when the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Effects
{
    [RequireComponent(typeof(MaskableGraphic))]
    public class RenderTextureMask : MonoBehaviour
    {
        [SerializeField] protected string materialParameter = "_MaskTex";
        [SerializeField] protected int renderTextureIndex;

        MaskableGraphic image;
        
        void Awake()
        {
            image = GetComponent<MaskableGraphic>();
        }

        void OnEnable()
        {
            RenderTextureProvider.OnRenderTextureReady += UpdateTexture;

            // Read now, because the ready event only reports textures created after this component
            // subscribes.
            image.material.SetTexture(materialParameter, MimeDex.Extensions.Singleton<RenderTextureProvider>.Instance.Get(renderTextureIndex));
        }
        void OnDisable()
        {
            RenderTextureProvider.OnRenderTextureReady -= UpdateTexture;

            image.material.SetTexture(materialParameter, null);
        }

        private void UpdateTexture(int index, RenderTexture renderTexture)
        {
            // Events for other indices are ignored, so several masks can share the one event.
            if (renderTextureIndex != index)
                return;

            image.material.SetTexture(materialParameter, renderTexture);
        }
    }
}
