/*
 * Each frame copies the mask camera's render texture into its readable Texture2D and shows that
 * texture as a new centred sprite, so the mask can be inspected.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Effects
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class DynamicMaskDebug : MonoBehaviour
    {
        MaterialPropertyBlock props = null;
        SpriteRenderer spriteRenderer = null;

        void Start()
        {
            props = new MaterialPropertyBlock();
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            if (DynamicMaskCamera.Instance == null) return;

            var texture = DynamicMaskCamera.Instance.Texture;
            // ReadPixels reads from the active render texture, so the mask is made active for the
            // copy and cleared afterwards. Apply uploads the read pixels so the sprite shows them.
            RenderTexture.active = DynamicMaskCamera.Instance.RenderTexture;
            texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = null;

            spriteRenderer.sprite = Sprite.Create(
                DynamicMaskCamera.Instance.Texture,
                new Rect(0f, 0f, texture.width, texture.height),
                Vector2.one * 0.5f
            );
        }
    }
}
