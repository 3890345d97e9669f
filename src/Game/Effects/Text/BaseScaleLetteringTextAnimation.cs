/*
 * Pops characters in one at a time by growing each quad from a near-zero scale to full size over a
 * few frames. Run shrinks every character first, then handles visible characters in order,
 * finishing each before starting the next.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Game.Effects.Text
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class BaseScaleLetteringTextAnimation : MonoBehaviour, ITextAnimation
    {
        [SerializeField] protected float ScaleSpeed = 35;
        private TextMeshProUGUI m_TextComponent;

        void Start()
        {
            m_TextComponent = GetComponent<TextMeshProUGUI>();
        }

        public IEnumerator Run()
        {
            m_TextComponent.ForceMeshUpdate();
            var helper = new AnimatorHelper(m_TextComponent);
            helper.SetVertexScaleAll(0.01f);

            for (int i = 0; i < helper.CharacterCount; i++)
            {
                var charInfo = helper.TextInfo.characterInfo[i];
                if (charInfo.isVisible)
                {
                    var scale = 0.01f;
                    while (scale <= 1)
                    {
                        helper.UpdateVertexScale(charInfo, scale);
                        helper.UpdateMesh();

                        yield return 0;
                        // At ScaleSpeed 35 and 60 frames per second the step is about 0.58, so
                        // scale goes 0.01, 0.59, then exits past 1; with the snap, each character
                        // takes three frames.
                        scale += Time.deltaTime * ScaleSpeed;
                    }

                    helper.UpdateVertexScale(charInfo, 1);
                    helper.UpdateMesh();
                    yield return 0;
                }
            }
        }

        public void Reset()
        {
            m_TextComponent.ForceMeshUpdate();

            var helper = new AnimatorHelper(m_TextComponent);
            helper.SetVertexScaleAll(1);
        }
    }
}
