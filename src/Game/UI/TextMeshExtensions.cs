/*
 * Language and measurement helpers for wrapping dialogue. HasWhitespaces and IsAsianLanguage check
 * the current I2 Localization language code. HasWidow detects a wrapped line much shorter than the
 * longest. IsOverflowing measures a string by writing it into a TextMeshPro component and then
 * clearing it.
 */
using I2.Loc;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public static class TextMeshExtensions
    {
        public static bool HasWhitespaces()
        {
            var language = LocalizationManager.CurrentLanguageCode;
            // Only "ja", "zh-CN" and "zh-TW" count as languages without word spaces; "ko" and "ch"
            // are treated as spaced here.
            return language != "ja" && language != "zh-CN" && language != "zh-TW";
        }

        public static bool IsAsianLanguage()
        {
            var language = LocalizationManager.CurrentLanguageCode;
            return language == "ja" || language == "ch" || language == "zh-CN" || language == "zh-TW" || language == "ko";
        }

        public static bool HasWidow(this string message)
        {
            // Non-space languages never report a widow, so the narrowing loop in
            // BalloonMessageController runs a single pass.
            if (!HasWhitespaces()) { 
                return false;
            }

            string[] splat = message.Split('\n');

            if(splat.Length == 1) {
                return false;
            }

            // Threshold is the longest line's length capped at 20. Example: lines of 30 and 12
            // characters give threshold 20, and 12 counts as a widow; two lines of 15 give
            // threshold 15 and no widow.
            int smallMessageSize = Mathf.Min(splat.Max(e => e.Length), 20);

            return splat.Any(e => e.Length < smallMessageSize);
        }

        /// <summary>
        /// The component's text is left empty afterwards, so callers must set it again; the width
        /// measured is that of the widest line.
        /// </summary>
        public static bool IsOverflowing(this TMPro.TextMeshProUGUI textComponent, string message, float maxWidth)
        {
            (textComponent as TMPro.TMP_Text).text = message;

            float width = textComponent.preferredWidth;

            (textComponent as TMPro.TMP_Text).text = string.Empty;

            return width > maxWidth;
        }
    }
}
