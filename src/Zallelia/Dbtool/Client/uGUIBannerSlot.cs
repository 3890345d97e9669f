/*
 * Banner slot backed by a UI Image on the same GameObject: fades go through Image.color, and
 * sprites are assigned directly.
 */
using Zallelia.Dbtool.Client;
using UnityEngine;
using UnityEngine.UI;

namespace Zallelia.Dbtool.Client
{
    /// <summary>
    /// RequireComponent makes sure the Image that Start looks up is present.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class uGUIBannerSlot : BannerSlot
    {
        Image image;

        public override void Start()
        {
            // Fetched before base.Start, because base.Start reads the colour through
            // GetImageColor.
            image = gameObject.GetComponent<Image>();
            base.Start();
        }

        protected override Color GetImageColor()
        {
            return image.color;
        }

        protected override void SetImageColor(Color color)
        {
            image.color = color;
        }

        protected override void SetSprite(Sprite sprite)
        {
            image.sprite = sprite;
        }
    }
}
