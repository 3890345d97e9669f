/*
 * Plays named shader-property tweens with DOTween as coroutines that events can call.
 * ShaderOptionsAnimator finds an animation by name in Animations, builds a tween from the helper's
 * current property value to the target in To, applies the ease and waits for the tween to finish.
 * The value type stored in To chooses which getter and setter pair the tween drives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Effects
{
    /// <summary>
    /// One named tween: the shader parameter to drive, the duration in seconds, the target value
    /// and the easing.
    /// </summary>
    [Serializable]
    public class ShaderOptionsAnimation
    {
        public string Name;
        public string ParameterName;
        public float Time;
        public NumericType To;
        public Ease Ease;
    }

    [RequireComponent(typeof(IShaderOptionsHelper))]
    public class ShaderOptionsAnimator : MonoBehaviour, IEventCallable
    {
        public ShaderOptionsAnimation[] Animations;

        private IShaderOptionsHelper shaderOptions;

        void Awake()
        {
            shaderOptions = GetComponent<IShaderOptionsHelper>();
        }

        /// <summary>
        /// Throws when no animation has the given name; if names repeat, the first match wins.
        /// Because this is an iterator, the throw happens only once the coroutine starts running,
        /// not when it is called.
        /// </summary>
        [EventCallable]
        IEnumerator PlayShaderAnimation(string animationName)
        {
            var currentAnimation = Animations.FirstOrDefault(e => e.Name == animationName);

            if (currentAnimation == null)
            {
                throw new Exception("No such animation {0}".FormatWith(animationName));
            }

            var tween = CreateTween(shaderOptions, currentAnimation)
                .SetEase(currentAnimation.Ease);

            // Suspends the coroutine until the tween completes, so whatever runs this coroutine
            // resumes only after the animation ends.
            yield return tween.WaitForCompletion();
        }

        /// <summary>
        /// None and String cannot be interpolated, so they throw. Float, Int and Color use their
        /// typed getters and setters, and any other type is tweened as a Vector through
        /// NumericValue.
        /// </summary>
        DG.Tweening.Tweener CreateTween(IShaderOptionsHelper mat, ShaderOptionsAnimation anim)
        {
            switch (anim.To.Type)
            {
                case SupportedTypes.None:
                case SupportedTypes.String:
                    throw new Exception("Unsupported type for dotween animation");
                case SupportedTypes.Float: return DOTween.To(
                    () => mat.GetFloat(anim.ParameterName),
                    v => mat.SetFloat(anim.ParameterName, v),
                    anim.To.FloatValue,
                    anim.Time);
                case SupportedTypes.Int: return DOTween.To(
                    () => mat.GetInt(anim.ParameterName),
                    v => mat.SetInt(anim.ParameterName, v),
                    anim.To.IntValue,
                    anim.Time);
                case SupportedTypes.Color: return DOTween.To(
                    () => mat.GetColor(anim.ParameterName),
                    v => mat.SetColor(anim.ParameterName, v),
                    anim.To.ColorValue,
                    anim.Time);
                default: return DOTween.To(
                    () => mat.GetVector(anim.ParameterName),
                    v => mat.SetVector(anim.ParameterName, v),
                    anim.To.NumericValue,
                    anim.Time);
            }
        }
    }
}
