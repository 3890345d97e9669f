/*
 * Types text out by raising TextMeshPro's visible-character limit one step every tenth of a
 * second, then wrapping to zero and starting again.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Game.Effects.Text
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class BaseLetteringTextAnimation : MonoBehaviour, ITextAnimation
    {
        private TextMeshProUGUI m_TextComponent;

        void Start()
        {
            m_TextComponent = GetComponent<TextMeshProUGUI>();
        }

        public IEnumerator Run()
        {
            var totalVisibleCharacters = m_TextComponent.textInfo.characterCount; // Get # of Visible Character in text object

            var counter = 0;

            // Never ends on its own, so the caller must stop the coroutine; with 5 characters the
            // limit runs 0, 1, ..., 5, 0, 1 and so on.
            while (true)
            {
                var visibleCount = counter % (totalVisibleCharacters + 1);

                m_TextComponent.maxVisibleCharacters = visibleCount; // How many characters should TextMeshPro display?
                counter += 1;
                yield return new WaitForSeconds(0.1f);
            }
        }

        public void Reset()
        {
            var totalVisibleCharacters = m_TextComponent.textInfo.characterCount;
            m_TextComponent.maxVisibleCharacters = totalVisibleCharacters;
        }
    }
}
