/*
 * Gives TextMeshPro text a jittering look: every frame each character quad is pushed along a
 * cosine and sine path whose phase depends on its index, and optionally the letters are reshuffled
 * among the non-punctuation positions. Play copies a settings object into the fields, builds an
 * AnimatorHelper, and either caches the text layout for shuffling or just wraps the text in a
 * monospace tag. Update does nothing until Play has run.
 */
using System;
using TMPro;
using MimeDex.EventSystem;
using UnityEngine;
using System.Linq;
using System.Text.RegularExpressions;

namespace Game.Effects.Text
{

	public static class MonospaceExtension
	{
		public static string ToMonospace(this string text, int space)
		{
			return $"<mspace={space}>{text}</mspace>";
		}

		public static string StripMonospace(this string text)
		{
			// Removes opening tags with or without a numeric value, and closing tags; e.g.
			// '<mspace=10>hi</mspace>' becomes 'hi'.
			return Regex.Replace(text, "</?mspace(=[0-9]+)?>", "");
		}
	}

	[Serializable]
    public class TextHorrorSettings
    {
        public int space = 10;
        public Vector2 speed = new Vector2(10, 0);
        public Vector2 intensity = new Vector2(10, 10);
        public Vector2 offset = new Vector2(0, 0);
		public bool randomizeTexts = true;
    }
    
    public class TextHorrorAnimation : MonoBehaviour
    {
        [SerializeField] protected int space = 10;
        [SerializeField] protected Vector2 speed = new Vector2(10, 0);
        [SerializeField] protected Vector2 intensity = new Vector2(10, 10);
        [SerializeField] protected Vector2 offset = new Vector2(0, 0);
        public bool randomizeTexts = true;

        TextMeshProUGUI textComponent;
        AnimatorHelper animatorHelper;
        bool running = false;
        /// <summary>
        /// Characters that stay in place during shuffling; the same set is used both as a regex
        /// class and for IndexOf, so the letter pool and the slots to fill always match in number.
        /// </summary>
        const string PUNCTUATION = "?!.;:,… \n\r\t";
        private int monospaceTagLength;
        private char[] availableLetters;
        private char[] originalCharArray;
        private char[] textBuffer;

        public void Play(TextHorrorSettings settings)
        {
            space = settings.space;
            speed = settings.speed;
            intensity = settings.intensity;
            offset = settings.offset;
            randomizeTexts = settings.randomizeTexts;

			textComponent = GetComponent<TextMeshProUGUI>();
			textComponent.ForceMeshUpdate();

            animatorHelper = new AnimatorHelper(textComponent);

            if (randomizeTexts)
            {
                CacheTextFeatures();
            }
            else
            {
                textComponent.text = textComponent.text.ToMonospace(space);
            }

            running = true;
        }

        void CacheTextFeatures()
        {
            originalCharArray = textComponent.text.ToCharArray();
            // Length of the opening tag, used to map a position in the original text to the same
            // character inside the tagged buffer.
            monospaceTagLength = $"<mspace={space}>".Length;

            availableLetters = Regex
                .Replace(textComponent.text, "[" + PUNCTUATION + "]", "")
                .Shuffle()
                .ToArray();

            textBuffer = textComponent.text.ToMonospace(space).ToCharArray();
        }

        private void Update()
        {
            if (!running)
                return;

			if (randomizeTexts)
            {
                ShuffleText();
            }

            UpdateTextWobbling();
        }

        void ShuffleText()
        {
            var AvailableCharactersCount = availableLetters.Length;
            // Range's upper bound is exclusive and negative results skip the loop; with 20
            // letters, 11 of the 30 possible values cause no swaps this frame.
            var amount = UnityEngine.Random.Range(-10, AvailableCharactersCount);
            
            for (var i = 0; i < amount; i++)
            {
                ShuffleCharactersPair(availableLetters);
            }
            
            var currentIndex = 0;

            for (var i = 0; i < originalCharArray.Length; i++)
            {
                if (PUNCTUATION.IndexOf(originalCharArray[i]) == -1)
                {
                    // Same letters in a new order, while punctuation and whitespace keep their
                    // positions.
                    textBuffer[i + monospaceTagLength] = availableLetters[currentIndex];
                    currentIndex++;
                }
            }

            textComponent.text = new string(textBuffer);
        }
        
        void ShuffleCharactersPair(char[] chars)
        {
            var c1 = UnityEngine.Random.Range(0, chars.Length);
            var c2 = UnityEngine.Random.Range(0, chars.Length);

            var t = chars[c2]; 
            chars[c2] = chars[c1]; 
            chars[c1] = t;
        }
        
        void UpdateTextWobbling()
        {
            if (animatorHelper.TextInfo == null)
                return;
            
			// The mesh is rebuilt and re-cached each frame so offsets apply to fresh base
			// positions, including any text changed by ShuffleText.
			textComponent.ForceMeshUpdate();
			animatorHelper.RefreshCache();

			for (int i = 0; i < animatorHelper.CharacterCount; i++)
			{
				var charInfo = animatorHelper.TextInfo.characterInfo[i];

				animatorHelper.UpdateVertexPosition(charInfo, new Vector3(

					Mathf.Cos((offset.x + Time.time + i) * speed.x) * intensity.x,
					Mathf.Sin((offset.y + Time.time + i) * speed.y) * intensity.y),
					true
				);
			}

			animatorHelper.UpdateMesh();
		}
    }
}
