/*
 * Reveals TextMeshPro text by growing characters from nothing in a rolling window, holding longer
 * after punctuation. Run gathers the visible, non-blank characters into a reusable list and
 * inserts null pause slots after punctuation. It then advances a fractional position each frame:
 * slots behind it sit at full size, the next NumberOfCharacters slots ramp through Curve, and
 * later ones stay collapsed. Null slots use up time but scale nothing. Start must run before Run
 * or Reset, and both empty the list when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Game.Effects.Text
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class AdvancedScaleLetteringTextAnimation : MonoBehaviour, ITextAnimation
    {
        /// <summary>
        /// Width of the ramp window in slots; being a float, it also divides the scale values below
        /// without integer truncation.
        /// </summary>
        [SerializeField] protected float NumberOfCharacters = 6;
        [SerializeField] protected float ScaleSpeed = 20;
        [SerializeField] protected AnimationCurve Curve = AnimationCurve.Linear(0, 0, 1, 1);

        TextMeshProUGUI textComponent;
        List<CharacterInfoWrapper> preallocatedSpace;

        private const int SHORT_PAUSE = 5;
        private const int MEDIUM_PAUSE = 10;
        private const int LONG_PAUSE = 20;

        private const CharacterInfoWrapper PAUSE = null;

        void Start()
        {
            textComponent = GetComponent<TextMeshProUGUI>();

            preallocatedSpace = new List<CharacterInfoWrapper>(512);
        }

        public IEnumerator Run()
        {
            textComponent.ForceMeshUpdate(false);
            var helper = new AnimatorHelper(textComponent);
            helper.SetVertexScaleAll(0);

            // Same list object as preallocatedSpace, not a copy; ComputePauses inserts into it in
            // place.
            var visibleCharacter = preallocatedSpace;

            for (int i = 0; i < helper.CharacterCount; i++)
            {
                var charInfo = helper.TextInfo.characterInfo[i];
                if (charInfo.isVisible && !char.IsWhiteSpace(charInfo.character))
                    preallocatedSpace.Add(new CharacterInfoWrapper(charInfo));
            }

            // Capped by the list size so later indexing stays in range when the string holds more
            // non-blank characters than were found visible.
            var realCharacterCount = Mathf.Min(textComponent.text.Count(c => !char.IsWhiteSpace(c)), visibleCharacter.Count);
            var pauseCount = ComputePauses(visibleCharacter, realCharacterCount);

            var characterCount = realCharacterCount + pauseCount;

            var finalPosition = 0f;
            while (finalPosition < characterCount)
            {
                int iPos = (int) finalPosition;
                float fPos = (finalPosition - iPos);

                for (int i = 0; i < iPos; i++)
                {
                    if (visibleCharacter[i] != null)
                    {
                        helper.UpdateVertexScale(visibleCharacter[i].Character, 1);
                        helper.UpdateMesh();
                    }
                }

                for (int i = 0; i < NumberOfCharacters; i++)
                {
                    if (iPos + i < characterCount && visibleCharacter[iPos + i] != null)
                    {
                        var modifier = NumberOfCharacters - i - 1;
                        // Slot i gets (fPos + N - 1 - i) / N: with N = 6 and fPos = 0.5, the first
                        // slot gets 0.917 and the sixth 0.083, so each slot grows as the position
                        // moves past it.
                        var scale = (fPos / NumberOfCharacters) + (modifier / NumberOfCharacters);

                        helper.UpdateVertexScale(visibleCharacter[iPos + i].Character, Curve.Evaluate(scale));
                    }
                }

                helper.UpdateMesh();

                yield return 0;
                // Advances ScaleSpeed slots per second; at 20, a ten-slot pause holds for about
                // half a second.
                finalPosition += Time.deltaTime * ScaleSpeed;
            }

            yield return 0;

            helper.SetVertexScaleAll(1);
            preallocatedSpace.Clear();
        }

		private int ComputePauses(List<CharacterInfoWrapper> visibleCharacter, int realCharacterCount)
		{
			var added = 0;
			// Walks backward so inserts after index i never shift entries still to be checked;
			// starting at count minus two means the last character never gets a pause.
			for (int i = realCharacterCount - 2; i >= 0; i--)
			{
				if (visibleCharacter[i] != null)
				{
					switch (visibleCharacter[i].Character.character)
					{
						case '\'':
							break;

						case '.':
						case '。':
							var nextCharacter = (i + 1 <= (realCharacterCount - 2) && visibleCharacter[i + 1] != null) ? visibleCharacter[i + 1].Character.character : '_';
							// Runs of periods get the short pause between them; a period followed
							// by anything else gets the medium one.
							var pauseAmount = nextCharacter == '.' ? SHORT_PAUSE : MEDIUM_PAUSE;
							for (int p = 0; p < pauseAmount; p++)
							{
								visibleCharacter.Insert(i + 1, PAUSE);
								added++;
							}
							break;

						case ',':
						case '、':
							for (int p = 0; p < SHORT_PAUSE; p++)
							{
								visibleCharacter.Insert(i + 1, PAUSE);
								added++;
							}
							break;

						case '!':
						case ':':
						case ';':
						case '?':
						case '…':
							for (int p = 0; p < MEDIUM_PAUSE; p++)
							{
								visibleCharacter.Insert(i + 1, PAUSE);
								added++;
							}
							break;
						default:
							break;
					}
				}
			}
			return added;
		}

		public void Reset()
        {
            textComponent.ForceMeshUpdate();

            var helper = new AnimatorHelper(textComponent);
            helper.SetVertexScaleAll(1);
            preallocatedSpace.Clear();
        }
    }
}
