/*
 * Sizes and shows a speech balloon attached to a speaker object. PrepareDialogue picks the tab
 * sprites and wraps the text with CompileMultilineMessage. That wrapping breaks between words and
 * retries at narrower widths while a line is left much shorter than the rest, then falls back to
 * per-character wrapping if the text still overflows. PrepareDialogue then sizes the text rect,
 * hands the speaker to AnchorUIToWorld and leaves the text disabled. ShowDialogue sizes the
 * balloon from the text's preferred size plus margins, ShowText enables the text, and the Animate
 * coroutines scale the balloon in and out. The wrapping helpers measure by writing trial strings
 * into the TextMeshPro component and clearing it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using MimeDex.Extensions;
using UniRx;
using System;
using Game.Effects;
using System.Collections;
using MimeDex.EventSystem;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Coffee.UIExtensions;
using Game.Audio;

namespace Game.UI
{
    /// <summary>
    /// The AnchorUIToWorld fetched in Awake places the balloon next to its subject.
    /// </summary>
    [RequireComponent(typeof(AnchorUIToWorld))]
    public class BalloonMessageController : MonoBehaviour, ITranslatable
    {
        /// <summary>
        /// PrepareDialogue takes the Normal pair for spoken lines and the Thinking pair for thought
        /// lines.
        /// </summary>
        [Header("Sprite References")]
        [SerializeField] protected TabSprites Normal;
        [SerializeField] protected TabSprites Thinking;

        [Header("Object References")]
        [SerializeField, HavingComponents(typeof(TMPro.TextMeshProUGUI), typeof(RectTransform))] protected GameObject TextComponent;
        [SerializeField, HavingComponents(typeof(Image))] protected GameObject Tab;
        [SerializeField, HavingComponents(typeof(Image))] protected GameObject TabShadow;

        [Header("Offsets")]
        [SerializeField] protected float MarginX = 60, MarginY = 40;

        /// <summary>
        /// Base widths, scaled to the screen's aspect ratio in Awake for wrapping; ShowDialogue
        /// uses MinBalloonWidth unscaled.
        /// </summary>
        [SerializeField] protected int MaxBalloonWidth = 1100;
        [SerializeField] protected int MinBalloonWidth = 310;

        /// <summary>
        /// Receives the final wrapped and filtered text at the end of PrepareText; the empty
        /// default lets it be invoked without a null check.
        /// </summary>
        public Action<string> OnTextReady = s => { };
        /// <summary>
        /// FilterText applies these in list order, both to every width trial and to the final
        /// string.
        /// </summary>
        public List<Func<string, string>> TextOutputFilters { get; } = new List<Func<string, string>>();

        private AnchorUIToWorld anchorUI;
        private RectTransform rectTransform;
        private RectTransform textRectTransform;
        /// <summary>
        /// Computed only once in Awake, so a later resolution change does not update them.
        /// </summary>
        private float maxBaloonWidthForScreen;
        private float minBaloonWidthForScreen;
        
        private Vector2 oldPos;
        private Vector2 oldSize;
        public TMPro.TextMeshProUGUI TextMesh { get; private set; }
        public GameObject Subject { get; private set; }

        private void Awake()
        {
            TextMesh = TextComponent.GetComponent<TMPro.TextMeshProUGUI>();
            rectTransform = GetComponent<RectTransform>();
            textRectTransform = TextComponent.GetComponent<RectTransform>();
            // Example: at 1920x1080 the factor is 1.778 / 1.333 ≈ 1.333, so the limits become
            // about 1467 and 413; at an aspect ratio of 1.333 they stay 1100 and 310.
            maxBaloonWidthForScreen = MaxBalloonWidth * (Screen.width/(float)Screen.height / 1.333f);
            minBaloonWidthForScreen = MinBalloonWidth * (Screen.width/(float)Screen.height / 1.333f);
            anchorUI = GetComponent<AnchorUIToWorld>();
        }

        /// <summary>
        /// Clears only the text and subject; sprites and anchor keep their last values.
        /// </summary>
        public void Reset()
        {
            TextMesh.text = string.Empty;
            Subject = null;
        }

        public void PrepareDialogue(GameObject speaker, string newText, bool thinking, Vector2 offset)
        {
            // The text is enabled while it is prepared and disabled again at the end, so it stays
            // hidden until ShowText.
            TextMesh.enabled = true;

            // ball anchored position
            oldPos = rectTransform.anchoredPosition;
            oldSize = rectTransform.sizeDelta;

            Tab.GetComponent<Image>().sprite = thinking ? Thinking.Tab : Normal.Tab;
            TabShadow.GetComponent<Image>().sprite = thinking ? Thinking.Shadow : Normal.Shadow;

            PrepareText(newText);

            Subject = speaker;
            // The offset is passed to AnchorUIToWorld together with the speaker.
            anchorUI.SetSubject(Subject, offset);
            TextMesh.enabled = false;
        }

        public void ShowText() 
        {
            TextMesh.enabled = true;
        }

        /// <summary>
        /// Per-character wrapping: each character is measured appended to the result. When it goes
        /// too wide, punctuation takes the previous character with it to the new line, whitespace
        /// becomes the line break, and any other character starts the new line. Example: if "abc,"
        /// is too wide, the result becomes "ab\nc,". Since a multi-line preferredWidth is that of
        /// the widest line, and earlier lines already fit, only the last line can cross maxWidth.
        /// </summary>
        public static string CompileMultilineMessageWithTruncation(string message, TMPro.TextMeshProUGUI textComponent, float maxWidth) 
        {
            string result = "";

            for (int i = 0; i < message.Length; ++i) {
                char chr = message[i];

                (textComponent as TMPro.TMP_Text).text = result + chr;

                if (((TMPro.TMP_Text)textComponent).preferredWidth > maxWidth) { 
                    if(char.IsPunctuation(chr)) { 
                        result = result.Substring(0, result.Length - 1) + "\n" + result[result.Length-1] + chr;
                    } else if(char.IsWhiteSpace(chr)) { 
                        result = result + "\n";
                    } else { 
                        result = result + "\n" + chr;
                    }
                } else { 
                    result = result + chr;
                }

                (textComponent as TMPro.TMP_Text).text = string.Empty;
            }

            // Returns unfiltered text; CompileMultilineMessage applies the filter afterwards.
            return result;
        }

        /// <summary>
        /// Compiles a message to make it stay within the view introducing linebreaks.
        /// </summary>
        public static string CompileMultilineMessage(string message, Func<string, string> outputFilter, TMPro.TextMeshProUGUI textComponent, float minWidth, float maxWidth)
        {
            // In languages without word spaces no word pass runs, so the raw message goes straight
            // to the overflow check below.
            string fitMessage = message;
            float actualMaxWidth = maxWidth;

            if (TextMeshExtensions.HasWhitespaces()) { 
                var words = message.Split(' ');

                // Each pass rewraps all words at actualMaxWidth and stops unless HasWidow finds a
                // short line and the width is still above minWidth. Example from 1467 with minimum
                // 413: 1174, 939, 751, 601, 481, then 385; a pass at 385 still runs, and only then
                // does the loop stop.
                while (true) 
                {
                    fitMessage = string.Empty;

                    foreach (string word in words) {
                        // Each word is appended with a trailing space, and the trial is measured
                        // after filtering and trimming.
                        string addWordSpace = string.Format("{0}{1} ", fitMessage, word);

                        (textComponent as TMPro.TMP_Text).text = outputFilter.Invoke(addWordSpace).Trim();

                        // Too wide means the word starts a new line. A single word wider than the
                        // limit stays alone on its line, and the overflow check below deals with
                        // it.
                        if (((TMPro.TMP_Text)textComponent).preferredWidth > actualMaxWidth) {
                            fitMessage = string.Format("{0}\n{1} ", fitMessage, word);
                        } else {
                            fitMessage = addWordSpace;
                        }
                    }

                    (textComponent as TMPro.TMP_Text).text = string.Empty;

                    if (!TextMeshExtensions.HasWidow(fitMessage) || actualMaxWidth <= minWidth) {
                        break;
                    }

                    // Reduce width by 20% or so
                    actualMaxWidth *= 0.8f;
                }
            }

            // Measures the unfiltered result against the original maxWidth, not the narrowed one.
            // For non-space languages this is the only place wrapping happens.
            if (TextMeshExtensions.IsOverflowing(textComponent, fitMessage, maxWidth)) {
                fitMessage = CompileMultilineMessageWithTruncation(message.Trim(), textComponent, maxWidth);
            }

            // The filter runs once more on the finished layout.
            return outputFilter.Invoke(fitMessage);
        }

        public void ShowDialogue()
        {
            // Return scale
            rectTransform.localScale = Vector3.one;

            // Here maxWidth is the text width plus both horizontal margins.
            float maxWidth = TextMesh.preferredWidth + 2 * MarginX;
            float finalWidth = Mathf.Max(maxWidth, MinBalloonWidth);

            rectTransform.sizeDelta = new Vector2(finalWidth, TextMesh.preferredHeight + 2 * MarginY);
            // Recompute final width if it is smaller than the minimum
            finalWidth = maxWidth < MinBalloonWidth ? (finalWidth - TextMesh.preferredWidth) / 2 : MarginX;

            // Example: text 150 wide with MarginX 60 gives 270 < 310, so the balloon is 310 wide
            // and the text sits at (310 - 150) / 2 = 80, centred; wider text sits at MarginX.
            textRectTransform.anchoredPosition = new Vector2(finalWidth, textRectTransform.anchoredPosition.y);

            anchorUI.Refresh();
        }

        /// <summary>
        /// Both overloads run MessageFacade.UIScaleTo as a nested coroutine owned by this
        /// component.
        /// </summary>
        private IEnumerator ScaleTo(RectTransform rtransform, Vector3 finalScale, float duration)
        {
            yield return StartCoroutine(MessageFacade.UIScaleTo(rtransform, finalScale, duration));
        }

        private IEnumerator ScaleTo(RectTransform rtransform, Vector3 finalScale, float duration, EaseDelegate easing)
        {
            yield return StartCoroutine(MessageFacade.UIScaleTo(rtransform, finalScale, duration, easing));
        }

        public IEnumerator TransitionBalloon()
        {
            var previousPos = rectTransform.anchoredPosition;
            var previousSize = rectTransform.sizeDelta;
            yield return 0;
        }

        /// <summary>
        /// With animate the balloon pops from 10% with a Back ease-out over 0.15 s; otherwise it
        /// squeezes to 95% and back, 0.08 s each way.
        /// </summary>
        public IEnumerator AnimateBalloon(bool animate)
        {
            if (animate)
            {
                rectTransform.localScale = new Vector3(0.1f, 0.1f, 1);
                yield return StartCoroutine(ScaleTo(rectTransform, Vector3.one, 0.15f, Back.EaseOut));
            }
            else
            {
                rectTransform.localScale = Vector3.one;
                yield return StartCoroutine(ScaleTo(rectTransform, new Vector3(0.95f, 0.95f, 1), 0.08f));
                yield return StartCoroutine(ScaleTo(rectTransform, Vector3.one, 0.08f));
            }
        }

        /// <summary>
        /// Leaves the balloon at 10% scale; ShowDialogue resets the scale to one.
        /// </summary>
        public IEnumerator AnimateBalloonOut()
        {
            rectTransform.localScale = Vector3.one;
            yield return StartCoroutine(ScaleTo(rectTransform, new Vector3(0.1f, 0.1f, 1), 0.1f, Back.EaseIn));
        }

        private void PrepareText(string newText)
        {
            // Overflow mode keeps TextMeshPro from clipping or truncating, so preferred sizes
            // reflect the whole text.
            TextMesh.overflowMode = TMPro.TextOverflowModes.Overflow;

            // Trims and replaces the single ellipsis character with three dots before measuring.
            newText = CleanText(newText);

            // Wrap the text and update it
            TextMesh.text = CompileMultilineMessage(newText, FilterText, TextMesh, minBaloonWidthForScreen, maxBaloonWidthForScreen);
            // Compute the balloon size
            // X is dependatn on the wrapped text
            TextMesh.rectTransform.sizeDelta = new Vector2(TextMesh.preferredWidth, TextMesh.rectTransform.sizeDelta.y);

            OnTextReady(TextMesh.text);
        }

        private string CleanText(string text)
        {
            return text.Trim().Replace("…", "...");
        }

        /// <summary>
        /// Runs every output filter in order and then trims; with no filters this only trims.
        /// </summary>
        private string FilterText(string text)
        {
            foreach (var filter in TextOutputFilters) {
                text = filter(text);
            }

            return text.Trim();
        }
    }
}
