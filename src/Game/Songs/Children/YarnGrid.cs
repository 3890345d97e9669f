/*
 * Defines a yarn puzzle as a ScriptableObject holding a grid size, buttons, obstacles and
 * teleports, plus rules for moving across it. The indexer builds a flat cell array on first use
 * and then maps coordinates to the obstacle, button or teleport stored there. CanGo,
 * IsDestination, IsComplete and the counters read cells and paths through it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Songs.Children
{
    [System.Serializable]
    public class YarnButtonPosition
    {
        public int X;
        public int Y;
        public ButtonOrientation Orientation;
    }

    [System.Serializable]
    public class YarnTeleport
    {
        public Sprite Sprite;
        public int SourceX;
        public int SourceY;
        public int DestinationX;
        public int DestinationY;
    }

    [CreateAssetMenu(fileName = "YarnGrid", menuName = "CoS/Children Song/YarnGrid")]
    public class YarnGrid : ScriptableObject
    {
        public Sprite Goal;
        public Sprite BrokenGoal;

        public Vector2Int[] StartingPoints;

        public int Width;
        public int Height;
        public YarnButtonPosition[] Buttons;
        public YarnObstacle[] Obstacles;
        public YarnTeleport[] Teleports;

        /// <summary>
        /// Row-major cache, filled on the first indexer access only; later edits to the arrays are
        /// not reflected in it.
        /// </summary>
        object[] gridData = null;

        public object this[int x, int y]
        {
            get
            {
                if (gridData == null)
                {
                    // Fill order is obstacles, then buttons, then teleports, so a later entry
                    // overwrites an earlier one on the same cell. Every coordinate must lie inside
                    // Width by Height, because out-of-range entries index past the array. For
                    // example, with Width 5 the cell (2,3) is at index 17.
                    gridData = new object[Width * Height];
                    foreach (var obstacle in Obstacles) gridData[obstacle.X + obstacle.Y * Width] = obstacle;
                    foreach (var button in Buttons) gridData[button.X + button.Y * Width] = button;
                    foreach (var teleport in Teleports)
                    {
                        gridData[teleport.SourceX + teleport.SourceY * Width] = teleport;
                        gridData[teleport.DestinationX + teleport.DestinationY * Width] = teleport;
                    }
                }

                // Bounds are checked only after the cache is built, and any out-of-range
                // coordinate reads as null, for empty.
                if (x < 0 || x >= Width) return null;
                if (y < 0 || y >= Height) return null;
                return gridData[x + y * Width];
            }
        }

        public bool IsDestination(GridStep step)
        {
            return IsEnding(step) || this[step.x, step.y] is YarnTeleport;
        }

        public bool CanGo(GridStep newStep, GridStep oldStep)
        {
            if (!IsInsideGrid(newStep)) return false;

            var newStepData = this[newStep.x, newStep.y];
            // Obstacles block entry regardless of direction.
            if (newStepData is YarnObstacle) return false;

            if (newStepData is YarnButtonPosition newButton)
            {
                if (!IsButtonCoherent(newButton, newStep)) return false;
            }

            // Leaving a button requires the outgoing direction to match the button's orientation
            // and share the incoming step's orientation, so the thread passes straight through.
            // For example, entering a Horizontal button moving Right and leaving moving Up is
            // refused.
            if (this[oldStep.x, oldStep.y] is YarnButtonPosition oldButton)
            {
                if (!IsButtonCoherent(oldButton, newStep)) return false;

                if (newStep.Direction.GetOrientation() != oldStep.Direction.GetOrientation()) return false;
            }

            return true;
        }

        /// <summary>
        /// Both and None orientations accept any direction.
        /// </summary>
        bool IsButtonCoherent(YarnButtonPosition button, GridStep step)
        {
            if (button.Orientation == ButtonOrientation.Horizontal)
            {
                if (step.Direction == MovementDirection.Up || step.Direction == MovementDirection.Down) return false;
            }

            if (button.Orientation == ButtonOrientation.Vertical)
            {
                if (step.Direction == MovementDirection.Left || step.Direction == MovementDirection.Right) return false;
            }

            return true;
        }

        bool IsInsideGrid(GridStep step)
        {
            if (step.x < 0 || step.y < 0) return false;
            if (step.x >= Width || step.y >= Height) return false;

            return true;
        }

        public bool IsEnding(GridStep newStep)
        {
            // The goal is the centre cell by integer division; with Width 7 and Height 5 it is
            // (3,2), and with Width 6 the x is 3.
            if (newStep.x == Width / 2 && newStep.y == Height / 2)
            {
                return true;
            }

            return false;
        }

        public bool IsComplete(IList<GridStep> path)
        {
            foreach (var button in Buttons)
            {
                // A Both button must appear exactly twice in the path and any other button exactly
                // once. An extra pass fails the check, and an empty Buttons array counts as
                // complete.
                var count = path.Count(e => e.x == button.X && e.y == button.Y);
                if (button.Orientation == ButtonOrientation.Both)
                {
                    if (count != 2) return false;
                }
                else
                {
                    if (count != 1) return false;
                }
            }

            return true;
        }

        public int GetCompletedButtonsCount(IList<GridStep> path)
        {
            var count = 0;
            foreach (var button in Buttons)
            {
                // Counts every visit to a button cell without capping, so passing a
                // single-orientation button twice counts 2.
                count += path.Count(e => e.x == button.X && e.y == button.Y);
            }

            return count;
        }

        public int ButtonsCount
        {
            get
            {
                var count = 0;
                foreach (var button in Buttons)
                {
                    // Both buttons count twice, matching the two visits IsComplete requires.
                    count += button.Orientation == ButtonOrientation.Both ? 2 : 1;
                }

                return count;
            }
        }

        public Vector3 GridToVector3(GridStep step, float gridSize)
        {
            // Flips y so rows grow in the opposite direction; with Height 5, step (2,1) and
            // gridSize 100 the result is (200,400,0).
            return new Vector3(step.x, Height - step.y) * gridSize;
        }
    }
}
