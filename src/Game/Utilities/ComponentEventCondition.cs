/*
 * Parses a condition once in Start, then each frame enables the target component only while the
 * condition evaluates above zero; a negative result disables it just as zero does.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.Utilities
{
    public class ComponentEventCondition : MonoBehaviour
    {
        [SerializeField]
        protected Behaviour component;

        [SerializeField]
        [EventCondition()]
        protected string condition;

        private ConditionParser.Expression cachedCondition;

        private void Start()
        {
            cachedCondition = ConditionParser.Parse(condition, false);
            component.enabled = cachedCondition.Evaluate() > 0;
        }

        private void Update()
        {
            component.enabled = cachedCondition.Evaluate() > 0;
        }
    }
}
