using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>How a condition field's text is used.</summary>
    public enum EvaluationTypes
    {
        Conditional,
        Action,
        Bounded,
        CustomEvaluation,
        Debug,
        Predefined,
        player
    }

    /// <summary>Marks a string field holding a ConditionParser text.</summary>
    public class EventConditionAttribute : PropertyAttribute
    {
        public readonly EvaluationTypes Type;

        public EventConditionAttribute(EvaluationTypes type = EvaluationTypes.Conditional)
        {
            Type = type;
        }
    }
}
