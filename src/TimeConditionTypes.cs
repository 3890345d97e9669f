/// <summary>
/// Three time condition kinds, JumpTo, Loop and Evaluate, with no behaviour defined here.
/// </summary>
public enum TimeConditionTypes
{
    JumpTo,
    Loop,
    Evaluate
}
