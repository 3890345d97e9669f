/*
 * Coordinates a row of banner slots with a BannerApiWrapper that Start adds to the GameObject.
 * Start configures the wrapper from the inspector fields and the matching platform config. Update
 * forwards screen size changes to the wrapper, then polls it for banners and gives each changed
 * image to the slot with the same index. The slots share fadeTime and the wrapper.
 * UpdateBannerLayout places wrapper.BannerCount tiles side by side with a fixed 10-unit gap,
 * starting from the left or right edge of the first slot's parent. Disable hides or turns off
 * every slot and stops this component's updates.
 */
using Zallelia.Dbtool.Client;
using UnityEngine;

namespace Zallelia.Dbtool.Client
{
    public class BannerSystem : MonoBehaviour
    {
        /// <summary>
        /// Maps a platform to the game id that is assigned to the wrapper when that platform is
        /// current.
        /// </summary>
        [System.Serializable]
        public class PlatformConfig
        {
            public BannerApiWrapper.Platforms platform;
            public string gameId;
        }

        /// <summary>
        /// Selects which edge of the container the first slot is placed against.
        /// </summary>
        public enum Alignment
        {
            Left,
            Right
        }

        public const string Version = "1.1";

        /// <summary>
        /// Copied to BannerApi.Logging in Start, and also gates this class's own log output.
        /// </summary>
        public bool logging = true;
        public float updateInterval = 0;
        public float retryInterval = 0;
        public Alignment alignment = Alignment.Left;
        public float fadeTime;
        public PlatformConfig[] platformConfigs;
        /// <summary>
        /// Slots are matched to banners by index. Layout reads bannerSlots[0], so at least one slot
        /// is needed.
        /// </summary>
        public BannerSlot[] bannerSlots;

        private BannerApiWrapper wrapper;
        /// <summary>
        /// Last screen size seen; Update compares Screen.width and Screen.height against it.
        /// </summary>
        private Resolution screenResolution;

        public void Start()
        {
            Debug.Log(string.Format("Starting CAPT version: {0}", Version));

            wrapper = gameObject.AddComponent<BannerApiWrapper>();

            BannerApi.Logging = logging;
            if (logging)
            {
                Debug.Log(string.Format(
                    "Configuration: Retry: {0}, FadeTime: {1}, Update: {2}",
                    retryInterval, fadeTime, updateInterval));
            }

            // Slots receive FadeTime and the wrapper before the platform checks, so they are set
            // even if this component is then destroyed.
            for (int i = 0; i < bannerSlots.Length; i++)
            {
                var slot = bannerSlots[i];
                slot.FadeTime = fadeTime;
                slot.Wrapper = wrapper;
            }

            // GetCurrentPlatform, as written, returns Android.
            BannerApiWrapper.Platforms platform = GetCurrentPlatform();
            if (platform == BannerApiWrapper.Platforms.Unknown)
            {
                Debug.Log("Configuration is Unknown! Destroying Object");
                // Destroys only this component, leaving the GameObject and the wrapper component
                // on it.
                Destroy(this);
                return;
            }
            // The first config whose platform matches is used; if none matches, this component is
            // removed.
            PlatformConfig config = GetPlatformConfig(platform);
            if (config == null)
            {
                Debug.Log("Configuration is null! Destroying Object");
                Destroy(this);
                return;
            }
            wrapper.GameID = config.gameId;
            wrapper.UpdateInterval = updateInterval;
            wrapper.RetryInterval = retryInterval;
            // Init receives the slot count; layout and the update loop later read
            // wrapper.BannerCount.
            wrapper.Init(platform, bannerSlots.Length);

            // Stores the size that Update compares against and reports it to the wrapper before
            // the first layout.
            screenResolution = GetCurrentResolution();
            wrapper.ResolutionChanged(screenResolution);

            UpdateBannerLayout();
        }

        public void Update()
        {
            // While the wrapper's platform is Unknown, Update does nothing beyond logging, once
            // per frame when logging is on.
            if (wrapper.Platform == BannerApiWrapper.Platforms.Unknown)
            {
                if (logging)
                {
                    Debug.Log("Unknown configuration. Cannot update Banners.");
                }
                return;
            }
            // A changed screen size is sent to the wrapper and the row is laid out again before
            // polling.
            if (Screen.width != screenResolution.width || Screen.height != screenResolution.height)
            {
                screenResolution = GetCurrentResolution();
                wrapper.ResolutionChanged(screenResolution);
                UpdateBannerLayout();
            }
            Banner[] banners;
            // Returns when the wrapper has nothing new; banners is read only after a true result.
            if (!wrapper.TryUpdateBanners(out banners))
                return;
            if (logging)
            {
                Debug.Log(string.Format(
                    "Configuring new Banners. Count: {0}; New Banners: {1}",
                    wrapper.BannerCount, banners.Length));
            }

            // Runs to the smaller of wrapper.BannerCount and the slot count, so surplus banners or
            // slots are left untouched.
            for (int i = 0; i < wrapper.BannerCount && i < bannerSlots.Length; i++)
            {
                var banner = banners[i];
                var slot = bannerSlots[i];
                // Only a new banner or a changed ImagePath reloads the slot, so an unchanged image
                // is not faded out and back in.
                if (slot.banner == null || slot.banner.ImagePath != banner.ImagePath)
                {
                    slot.banner = banner;
                    if (logging)
                    {
                        Debug.Log(string.Format(
                            "Setting Image for Banner Slot Index: {0}; Path: {1}",
                            i, banner.ImagePath));
                    }
                    slot.SetImage(wrapper.GetImage(banner.ImagePath));
                    // The view is reported only when a slot's image changes, not on every poll.
                    wrapper.SetStatisticView(banner);
                }
                else if (logging)
                {
                    Debug.Log(string.Format(
                        "Banner with Index: {0} was already filled with Image: {1}",
                        i, banner.ImagePath));
                }
            }
            // Layout is applied again after every successful poll, even when no slot changed.
            UpdateBannerLayout();
        }

        public void Disable(bool fadeOut)
        {
            for (int i = 0; i < bannerSlots.Length; i++)
            {
                // Hide fades the slot to 0, after which its own Update disables it unless a sprite
                // is queued; Disable switches it off at once.
                if(fadeOut){
                    bannerSlots[i].Hide();
                }
                else{
                    bannerSlots[i].Disable();
                }          
            }
            // Stops this component's Update so no new banners are applied, while the slots keep
            // running their own fades.
            enabled = false;
        }

        private void UpdateBannerLayout()
        {
            float width = wrapper.BannerResolution.width;
            float height = wrapper.BannerResolution.height;

            // Row width is BannerCount tiles plus a 10-unit gap between each neighbouring pair:
            // three tiles of 200 give 600 + 20 = 620.
            float maxWidth = width * wrapper.BannerCount;
            maxWidth += (wrapper.BannerCount> 0 ? wrapper.BannerCount- 1 : 0) * 10;

            // The container is the first slot's parent; without a RectTransform there, layout is
            // skipped.
            RectTransform container = bannerSlots[0].transform.parent.GetComponent<RectTransform>();
            if (container == null)
                return;

            container.sizeDelta = new Vector2(maxWidth, height);

            float halfWidth = width / 2f;
            float halfHeight = height / 2f;

            // X positions are tile centres, and every tile gets y = halfHeight. With width 200 and
            // three tiles, left alignment gives 100, 310 and 520, and right alignment gives 520,
            // 310 and 100.
            float currentX = alignment == Alignment.Right ? maxWidth - halfWidth : halfWidth;

            // Slots are indexed up to BannerCount, so BannerCount must not exceed
            // bannerSlots.Length.
            for (int i = 0; i < wrapper.BannerCount; i++)
            {
                RectTransform bannerTile = bannerSlots[i].gameObject.GetComponent<RectTransform>();

                bannerTile.anchoredPosition = new Vector2(currentX, halfHeight);
                bannerTile.sizeDelta = new Vector2(width, height);

                if (alignment == Alignment.Right)
                {
                    currentX -= 10 + width;
                }
                else
                {
                    currentX += 10 + width;
                }
            }
        }

        private PlatformConfig GetPlatformConfig(BannerApiWrapper.Platforms platform)
        {
            // Linear scan; when several configs share a platform, the first one is used.
            for (int i = 0; i < platformConfigs.Length; i++)
            {
                PlatformConfig config = platformConfigs[i];
                if (config.platform == platform)
                {
                    return config;
                }
            }
            return null;
        }

        /// <summary>
        /// Only width and height are filled; the other Resolution fields keep their default values.
        /// </summary>
        public Resolution GetCurrentResolution()
        {
            return new Resolution()
            {
                height = Screen.height,
                width = Screen.width
            };
        }

        /// <summary>
        /// Fixed to Android; the Unknown checks in Start and Update depend on this result.
        /// </summary>
        static private BannerApiWrapper.Platforms GetCurrentPlatform()
        {
            return BannerApiWrapper.Platforms.Android;
        }
    }

}
