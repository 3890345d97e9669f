/*
 * Shows or hides all sprites and alpha-blendable components under this object using a parsed
 * condition whose integer result is used directly as the alpha. Start snaps every child to the
 * initial value without animation. Update fades them with DOTween whenever the result changes,
 * after Delay seconds. Children on layers in LayersToIgnore are skipped on both paths. The child
 * lists are gathered once in Start, including inactive objects, so children added later are not
 * affected.
 */
using DG.Tweening;
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.Gameplay
{
    public class LevelsOpacityController : MonoBehaviour
    {
        [SerializeField, EventCondition(EvaluationTypes.Predefined)]
        protected string Condition;
        [SerializeField]
        protected float Delay;
        [SerializeField]
        protected LayerMask LayersToIgnore;

        [SerializeField]
        protected float Time = 1;

        private ConditionParser.Expression parsedCondition;
        private int value;
        private SpriteRenderer[] renderers;
        private IAlphaBlendable[] blendables;

        private void Start()
        {
            parsedCondition = ConditionParser.Parse(Condition);
            // The int result becomes the alpha as is: 1 is opaque and 0 is transparent.
            value = parsedCondition.Evaluate();
            renderers = GetComponentsInChildren<SpriteRenderer>(true);
            blendables = GetComponentsInChildren<IAlphaBlendable>(true);
            foreach (var renderer in renderers)
            {
                if (!LayersToIgnore.Contains(renderer.gameObject.layer))
                {
                    renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, value);
                }
            }

            foreach (var blendable in blendables)
            {
                if (!LayersToIgnore.Contains(blendable.gameObject.layer))
                {
                    blendable.Alpha = value;
                }
            }
        }

        private void Update()
        {
            var newValue = parsedCondition.Evaluate();
            // Tweens start only when the value changes, so a steady condition costs one evaluation
            // per frame and creates no tweens.
            if (value != newValue)
            {
                value = newValue;
                foreach (var renderer in renderers)
                {
                    if (!LayersToIgnore.Contains(renderer.gameObject.layer))
                    {
                        // Fades to the new value over Time seconds, beginning after Delay seconds.
                        renderer.DOFade(value, Time).SetDelay(Delay);
                    }
                }

                foreach (var blendable in blendables)
                {
                    if (!LayersToIgnore.Contains(blendable.gameObject.layer))
                    {
                        // Blendables are driven by a generic getter/setter tween on their Alpha
                        // property, with the same duration and delay as the renderers.
                        DOTween.To(() => blendable.Alpha, alpha => blendable.Alpha = alpha, value, Time).SetDelay(Delay);
                    }
                }
            }
        }
    }
}
