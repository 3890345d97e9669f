/*
 * Shows one of RenderTextureProvider's textures in a RawImage and crops its UV rect sideways so
 * the texture keeps its aspect ratio inside the image's rect. The texture is fetched on enable and
 * replaced when the provider announces a new texture for the same index.
 */
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Effects
{
    [RequireComponent(typeof(RawImage))]
    public class RawImageUVAdapt : MonoBehaviour
    {
        [SerializeField] protected int renderTextureIndex;

        RawImage image;
        
        void Awake()
        {
            image = GetComponent<RawImage>();
        }

        void OnEnable()
        {
            RenderTextureProvider.OnRenderTextureReady += UpdateTexture;
            // Fetched directly, because the event only reports textures created after this
            // component subscribes.
            image.texture = Singleton<RenderTextureProvider>.Instance.Get(renderTextureIndex);
        }

        void OnDisable()
        {
            RenderTextureProvider.OnRenderTextureReady -= UpdateTexture;
            image.texture = null;
        }

        private void UpdateTexture(int index, RenderTexture renderTexture)
        {
            if (renderTextureIndex != index)
                return;

            image.texture = renderTexture;
        }

        void LateUpdate()
        {
            if (image.texture == null) return;

            // A 1920x1080 texture (ratio 1.78) in a 1000x1000 rect (ratio 1) gives preservedWidth
            // 0.5625, so the UVs span x from 0.22 to 0.78 at full height.
            var screenRatio = (float)image.texture.width / image.texture.height;
            var uiRatio = image.rectTransform.rect.width / image.rectTransform.rect.height;
            var preservedWidth = 1f / screenRatio * uiRatio;
            image.uvRect = new Rect(
                (1f - preservedWidth) * 0.5f,
                0,
                preservedWidth,
                1f
            );
        }
    }
}
