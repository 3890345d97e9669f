using MimeDex.EventSystem;

namespace Game.Songs.Mother.Minigame {
  /// <summary>
  /// Represents a goal to be achieved.
  /// </summary>
  public struct Goal {
    public GoalTypes Type;
    public Step Step;
    /// <summary>
    /// Offset is stored alongside Step and Type; no code here reads it.
    /// </summary>
    public float Offset;

    public Goal(Step step, GoalTypes type, float offset) {
      Step = step;
      Type = type;
      Offset = offset;
    }
  }
}
