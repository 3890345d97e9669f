/*
 * Compares the screen's width-to-height ratio with a target ratio. GetRatio returns target over
 * current, so a 16/9 target on a 2560x1080 screen (2.37) gives 0.75. LimitSize caps the width at
 * height times target only when the screen is wider, e.g. 1080 × 16/9 = 1920, giving (1920, 1080).
 */
using UnityEngine;

namespace Game.Utilities {
    public static class AspectRatioLimiter {

        public static float AspectRatio { 
            get { 
                return (float) Screen.width / (float) Screen.height; 
            } 
        }

        public static float GetRatio (float targetAspectRatio) {

            return targetAspectRatio / AspectRatio;
        }

        public static Vector2 LimitSize (float targetAspectRatio) {

            float aspectRatio = AspectRatio;

            if (aspectRatio > targetAspectRatio) {

                return new Vector2 (Screen.height * targetAspectRatio, Screen.height);
            }

            return new Vector2 (Screen.width, Screen.height);
        }
    }

    /// <summary>The screen shapes the layouts are made for.</summary>
    public static class DefaultAspectRatios {

        public const float ASPECT_RATIO_16_9 = 16f / 9f;
    }
}
