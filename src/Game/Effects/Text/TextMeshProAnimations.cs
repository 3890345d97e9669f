/*
 * Plays named text animations: Play looks up a component by name and returns its Run enumerator,
 * which the caller must start as a coroutine, and Reset restores that animation and then sets
 * every character back to full scale.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using Unity.CustomSerialization;

namespace Game.Effects.Text
{
    [Serializable]
    public class ComponentDictionary : SerializableDictionary<string, MonoBehaviour> { }

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextMeshProAnimations : MonoBehaviour
    {
        public float FadeSpeed = 1;
        public float ScaleSpeed = 20;

        [SerializeField] protected ComponentDictionary Animations;
        public Color ColorTint;

        public AnimationCurve Curve = AnimationCurve.Linear(0, 0, 1, 1);

        private TextMeshProUGUI m_TextComponent;

        void Start()
        {
            m_TextComponent = GetComponent<TextMeshProUGUI>();
        }

        public IEnumerator Play(string animationName)
        {
            // Entries must implement ITextAnimation, or the 'as' cast yields null and the call
            // throws.
            return (Animations[animationName] as ITextAnimation).Run();
        }

        public void Reset(string animationName)
        {
            (Animations[animationName] as ITextAnimation).Reset();

            m_TextComponent.ForceMeshUpdate();
            var helper = new AnimatorHelper(m_TextComponent);
            helper.SetVertexScaleAll(1);
        }
    }
}
