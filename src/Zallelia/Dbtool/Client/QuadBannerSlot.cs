/*
 * Banner slot drawn on a quad. The MeshRenderer's material colour carries the fade alpha, and the
 * sprite's texture becomes the material's main texture.
 */
using Zallelia.Dbtool.Client;
using UnityEngine;

namespace Zallelia.Dbtool.Client
{
    public class QuadBannerSlot : BannerSlot
    {
        MeshRenderer quadRenderer;

        public override void Start()
        {
            // Fetched before base.Start, because base.Start reads the image colour.
            quadRenderer = gameObject.GetComponent<MeshRenderer>();
            base.Start();
        }

        protected override Color GetImageColor()
        {
            // Renderer.material gives this renderer its own material instance, so fades do not
            // change the shared asset.
            return quadRenderer.material.color;
        }

        protected override void SetImageColor(Color color)
        {
            quadRenderer.material.color = color;
        }

        protected override void SetSprite(Sprite sprite)
        {
            // Assigns the sprite's whole texture, not only the sprite's rect within it.
            quadRenderer.material.mainTexture = sprite.texture;
        }
    }
}
