/*
 * Writes values into one named Animator parameter through three public setters, and in Awake
 * optionally applies a serialized default chosen by its stored type.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Utilities
{
    [RequireComponent(typeof(Animator))]
    public class AnimatorParameterSetter : MonoBehaviour
    {
        [SerializeField]
        [AnimatorParameter()]
        protected string parameterName;

        [SerializeField]
        protected bool hasDefault = false;

        [SerializeField]
        protected AnyType defaultValue;

        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();

            if (hasDefault)
            {
                // Only float, int and bool defaults are applied; any other stored type leaves the
                // parameter as the controller defines it.
                switch (defaultValue.Type)
                {
                    case SupportedTypes.@float:
                        SetFloat(defaultValue.FloatValue);
                        return;

                    case SupportedTypes.@int:
                        SetInteger(defaultValue.IntValue);
                        return;

                    case SupportedTypes.@bool:
                        SetBool(defaultValue.BoolValue);
                        return;
                }
            }
        }

        /// <summary>
        /// Public so that UnityEvents or other scripts can drive the parameter after Awake has
        /// cached the Animator.
        /// </summary>
        public void SetFloat(float value)
        {
            animator.SetFloat(parameterName, value);
        }

        public void SetInteger(int value)
        {
            animator.SetInteger(parameterName, value);
        }

        public void SetBool(bool value)
        {
            animator.SetBool(parameterName, value);
        }
    }
}
