// Stand-in for the Zallelia Dbtool banner API client (outside code, not rebuilt; an ad service): no network; each request is answered with blank placeholder banners, and views and clicks are recorded.
using System.Collections.Generic;
using UnityEngine;

namespace Zallelia.Dbtool.Client
{
    /// <summary>Settings shared by the banner API.</summary>
    public static class BannerApi
    {
        public static bool Logging { get; set; }
    }

    /// <summary>One banner: its image and the page it links to.</summary>
    [System.Serializable]
    public class Banner
    {
        public string ImagePath { get; set; }

        public string BannerUrl { get; set; }
    }

    /// <summary>Requests banners for a game and reports their views and clicks.</summary>
    public class BannerApiWrapper : MonoBehaviour
    {
        /// <summary>The platform banners are requested for.</summary>
        public enum Platforms
        {
            Unknown,
            Android,
            iOS
        }

        [System.NonSerialized] float nextUpdate = float.MaxValue;

        public Platforms Platform { get; private set; }

        public string GameID { get; set; }

        public float UpdateInterval { get; set; }

        public float RetryInterval { get; set; }

        public int BannerCount { get; private set; }

        /// <summary>The size of one banner (the placeholders are 300 by 100 whatever the screen).</summary>
        public Resolution BannerResolution { get; private set; } = new Resolution { width = 300, height = 100 };

        /// <summary>The banners reported as viewed, in order (the stand-in's record).</summary>
        public List<Banner> Views { get; } = new List<Banner>();

        /// <summary>The banners reported as clicked, in order (the stand-in's record).</summary>
        public List<Banner> Clicks { get; } = new List<Banner>();

        public void Init(Platforms platform, int count)
        {
            Platform = platform;
            BannerCount = count;
            nextUpdate = Time.time;
        }

        /// <summary>The placeholder banners keep their size when the screen changes.</summary>
        public void ResolutionChanged(Resolution screenResolution)
        {
        }

        /// <summary>True with BannerCount placeholders once after Init, then every UpdateInterval seconds if it is positive.</summary>
        public bool TryUpdateBanners(out Banner[] banners)
        {
            banners = null;
            if (Platform == Platforms.Unknown || Time.time < nextUpdate)
            {
                return false;
            }
            nextUpdate = UpdateInterval > 0 ? Time.time + UpdateInterval : float.MaxValue;
            banners = new Banner[BannerCount];
            for (int i = 0; i < BannerCount; i++)
            {
                banners[i] = new Banner { ImagePath = "placeholder/" + GameID + "/" + i, BannerUrl = "" };
            }
            return true;
        }

        public Sprite GetImage(string path)
        {
            var texture = new Texture2D(BannerResolution.width, BannerResolution.height);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public void SetStatisticView(Banner banner) => Views.Add(banner);

        public void BannerClicked(Banner banner) => Clicks.Add(banner);
    }
}
