/*
 * Base component for one banner slot that fades its image's alpha in and out. Subclasses supply
 * the image through SetSprite, SetImageColor and GetImageColor. SetImage fades a visible image to
 * 0 and queues the new sprite, which Update swaps in and fades to 1. Fade scales the duration by
 * the alpha distance, and Update lerps alpha from sourceAlpha to targetAlpha over that time. A
 * slot with no banner, or with an empty BannerUrl, disables itself in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zallelia.Dbtool.Client
{
    public abstract class BannerSlot : MonoBehaviour
    {
        public Banner banner;
        /// <summary>
        /// Sprite waiting to be shown once the current fade-out ends.
        /// </summary>
        protected Sprite nextSprite;
        /// <summary>
        /// Seconds left in the current fade; counts down every frame.
        /// </summary>
        protected float currentFadeTime;
        protected float sourceAlpha;
        protected float targetAlpha;

        protected abstract void SetSprite(Sprite sprite);
        protected abstract void SetImageColor(Color color);
        protected abstract Color GetImageColor();
        public float FadeTime
        {
            get;
            set;
        }
        public BannerApiWrapper Wrapper
        {
            get;
            set;
        }

        public virtual void Start()
        {
            if (banner == null || string.IsNullOrEmpty(banner.BannerUrl))
            {
                Disable();
            }
            else
            {
                // With currentFadeTime still 0, the next Update compares this value with
                // sourceAlpha 0. A visible image is set to alpha 1, and a transparent one makes
                // the slot disable itself.
                targetAlpha = GetImageColor().a;
            }
        }

        public void Update()
        {
            currentFadeTime -= Time.deltaTime;
            if (currentFadeTime > 0)
            {
                var newColor = GetImageColor();
                // Progress is 1 - remaining/FadeTime. For example, a full fade from 0 to 1 with
                // FadeTime 2 and 0.5 s remaining gives alpha 0.75.
                newColor.a = Mathf.Lerp(sourceAlpha, targetAlpha, 1 - (currentFadeTime / FadeTime));
                SetImageColor(newColor);
            }
            else if (targetAlpha > sourceAlpha)
            {
                FadeInFinished();
            }
            else if (nextSprite != null)
            {
                // Zeroing alpha first makes ChangeSprite's Fade start at 0, so the fade-in takes
                // the full FadeTime.
                FadeOutFinished();
                ChangeSprite(nextSprite);
                nextSprite = null;
            }
            else
            {
                // A finished fade-out with nothing queued, as after Hide, deactivates the slot.
                Disable();
            }
        }

        public void SetImage(Sprite image)
        {
            // A visible image is faded out before the swap; a transparent one is replaced and
            // faded in at once.
            if (GetImageColor().a > 0)
            {
                nextSprite = image;
                Fade(0);
            }
            else
            {
                ChangeSprite(image);
            }
        }

        public void Hide()
        {
            Fade(0);
        }

        public void Disable()
        {
            // Ends any fade and zeroes alpha before deactivating, so a later SetImage sees alpha 0
            // and swaps the sprite without a fade-out.
            targetAlpha = 0;
            currentFadeTime = 0;
            FadeOutFinished();
            gameObject.SetActive(false);
        }

        public void BannerClicked()
        {
            if (banner != null)
            {
                // BannerSystem.Start assigns Wrapper; this call needs it to be set.
                Wrapper.BannerClicked(banner);
            }
        }

        private void ChangeSprite(Sprite sprite)
        {
            // Reactivates a slot that Disable turned off.
            gameObject.SetActive(true);
            SetSprite(sprite);
            Fade(1);
        }
        private void Fade(float toAlpha)
        {
            sourceAlpha = GetImageColor().a;
            targetAlpha = toAlpha;
            // Duration scales with the alpha distance: FadeTime 2, fading from alpha 0.25 to 0,
            // gives 0.5 s.
            currentFadeTime = FadeTime * Mathf.Abs(toAlpha - GetImageColor().a);
        }

        public void FadeOutFinished()
        {
            var newColor = GetImageColor();
            newColor.a = 0;
            SetImageColor(newColor);
        }
        private void FadeInFinished()
        {
            var newColor = GetImageColor();
            newColor.a = 1;
            SetImageColor(newColor);
        }
    }
}
