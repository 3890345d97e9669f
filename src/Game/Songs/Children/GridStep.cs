namespace Game.Songs.Children {
  using System;

  public struct GridStep {
    /// <summary>
    /// Max int coordinates sit outside any grid, so NONE never matches a real step.
    /// </summary>
    public static readonly GridStep NONE = new GridStep(int.MaxValue, int.MaxValue);

    /// <summary>
    /// The X position of the step
    /// </summary>
    public int x;

    /// <summary>
    /// The Y position of the step
    /// </summary>
    public int y;

    public MovementDirection Direction;

    /// <summary>
    /// Creates a new step at the given position.
    /// </summary>
    /// <param name="x">The X position.</param>
    /// <param name="y">The Y position.</param>
    /// <param name="direction">The direction the step was taken in.</param>
    public GridStep(int x, int y, MovementDirection direction = MovementDirection.None) {
      this.x = x;
      this.y = y;
      Direction = direction;
    }

    /// <summary>
    /// Meant for the difference of two steps: (3, 1) - (1, 2) gives 2 + 1 = 3.
    /// </summary>
    public int ManhattanDistance => Math.Abs(x) + Math.Abs(y);

    /// <summary>
    /// Treats y as growing Up, so a larger y is Up even though rows are drawn downward on screen.
    /// </summary>
    public MovementDirection GetDirection(GridStep point) {
      //is not even a step
      if((this - point).ManhattanDistance != 1) {
        return MovementDirection.None;
      }
      //X movement
      if(point.x < x) {
        return MovementDirection.Left;
      }
      if(point.x > x) {
        return MovementDirection.Right;
      }
      //Y movement
      if(point.y < y) {
        return MovementDirection.Down;
      }
      if(point.y > y) {
        return MovementDirection.Up;
      }
      //same point
      return MovementDirection.None;
    }

    #region overrides
    public override string ToString() {
      return "GridStep(x = {0}, y = {1}, Direction = {2})".FormatWith(x, y, Direction);
    }

    public static GridStep operator +(GridStep left, GridStep right) {
      // The direction of the left operand is kept, so the result is not a real move.
      return new GridStep(left.x + right.x, left.y + right.y, left.Direction);
    }

    public static GridStep operator -(GridStep left, GridStep right) {
      return new GridStep(left.x - right.x, left.y - right.y, left.Direction);
    }

    public static bool operator ==(GridStep left, GridStep right) {
      return left.Equals(right);
    }

    public static bool operator !=(GridStep left, GridStep right) {
      return !left.Equals(right);
    }

    /// <summary>
    /// Equality ignores Direction, so steps on the same cell match whichever way they were entered.
    /// </summary>
    public override bool Equals(object obj) {
      return (obj is GridStep) && ((GridStep)obj).x == x && ((GridStep)obj).y == y;
    }

    public override int GetHashCode() {
      unchecked {
        return ((17 * 23) + x.GetHashCode()) * 23 + y.GetHashCode();
      }
    }
    #endregion
  }
}
