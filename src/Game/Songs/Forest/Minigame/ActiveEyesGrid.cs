/*
 * Runs the rules of the eye-light puzzle on top of an IEyesGrid layout. The constructor builds one
 * EyeLight per cell, places a GridEye or GridWall item at each listed position and subscribes to
 * every item. When an eye changes, NotifyItemChanged republishes it on OnChanged and recomputes
 * all rays in UpdateState, except while isPaused is set. It then reports a wall collision, or
 * completion only if there is no collision. The constructor and Reset set isPaused so they can
 * change items without running these checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    public class ActiveEyesGrid
        : System.IDisposable, IEnumerable<IGridItem>
    {
        public int Width { get { return grid.Width; } }
        public int Height { get { return grid.Height; } }
        public int CellsToIlluminate { get { return Width * Height; } }
        public IGridItem this[int x, int y] { get { return cells.At(x, y); } }
        public IEnumerable<GridEye> ActiveEyes { get { return grid.Eyes.Select(e => cells.At<GridEye>(e)).Where(e => e.Active.Value); } }
        public IEnumerable<GridWall> Walls { get { return grid.Walls.Select(e => cells.At<GridWall>(e.Position)); } }

        public IEnumerator<IGridItem> GetEnumerator() { return cells.Values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return cells.Values.GetEnumerator(); }

        public Subject<ActiveEyesGrid> OnCompleted { get; } = new Subject<ActiveEyesGrid>();
        public Subject<IEnumerable<GridWall>> OnCollision { get; } = new Subject<IEnumerable<GridWall>>();
        public Subject<IGridItem> OnChanged { get; } = new Subject<IGridItem>();

        private IEyesGrid grid;
        private readonly Grid<EyeLight> lights = new Grid<EyeLight>();
        private readonly Grid<IGridItem> cells = new Grid<IGridItem>();

        /// <summary>
        /// True while items are being created or reset, so their notifications still reach
        /// OnChanged but skip the game checks. It starts true so the constructor's own
        /// subscriptions are covered as well.
        /// </summary>
        private bool isPaused = true;

        public ActiveEyesGrid(IEyesGrid grid)
        {
            this.grid = grid;

            // Lights are created for every cell before any wall, because each GridWall is handed
            // the EyeLight at its own position.
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    var light = new EyeLight(new Vector2Int(x, y));
                    lights[light.Position] = light;
                }
            }

            foreach (var position in grid.Eyes)
            {
                cells[position] = new GridEye(position);
                cells[position].Subscribe(NotifyItemChanged);
            }

            foreach (var wall in grid.Walls)
            {
                cells[wall.Position] = new GridWall(wall.Position, wall.Energy, lights.At(wall.Position));
                cells[wall.Position].Subscribe(NotifyItemChanged);
            }

            isPaused = false;
        }

        /// <summary>
        /// Returns whether the eye changed. Closing always succeeds. Opening is refused, returning
        /// false, when a ray from another eye already lights the eye's own cell.
        /// </summary>
        public bool Toggle(GridEye eye)
        {
            if (eye.Active.Value)
            {
                eye.Active.Value = false;
                return true;
            }
            else if (!lights[eye.Position].IsOn)
            {
                eye.Active.Value = true;
                return true;
            }

            return false;
        }

        public void Reset()
        {
            // While paused, each item's reset notification skips the checks, so the rays are
            // rebuilt once afterwards instead of once per item. Collisions and completion are not
            // checked here.
            isPaused = true;
            // Deactivate all Eyes
            foreach (var cell in cells) { cell.Value.Reset(); }
            isPaused = false;

            UpdateState();
        }

        public EyeLight GetLightAt(int x, int y) { return lights.At(x, y); }
        public EyeLight GetLightAt(Vector2Int position) { return lights.At(position); }

        /// <summary>
        /// Called everytime grid item changes
        /// </summary>
        /// <param name="item"></param>
        private void NotifyItemChanged(IGridItem item)
        {
            OnChanged.OnNext(item);

            // Ignore game updates if we are initializing the grid
            if (item is GridEye
                && !isPaused)
            {
                // The rays are rebuilt first because CheckCompleteness reads the lights. A
                // collision suppresses the completion check, so a single move cannot both fail and
                // win.
                UpdateState();
                if (!CheckCollisions()) { CheckCompleteness(); }
            }
        }

        private void UpdateState()
        {
            // Every light is cleared and then re-marked from scratch, which is how closing an eye
            // removes its rays. Each Direction entry records one ray crossing the cell: two open
            // eyes in one row give the cells between them both East and West.
            foreach (var light in lights) { light.Value.Direction.Clear(); }

            foreach (var eyePosition in grid.Eyes)
            {
                if (((GridEye)cells.At(eyePosition)).Active.Value)
                {
                    // Right
                    for (int x = eyePosition.x + 1; x < Width; x++)
                    {
                        lights.At(x, eyePosition.y).Direction.Add(Utilities.Directions4.East);
                        // The direction is added before the blocking test, so the blocking cell
                        // itself is lit by the ray that stops there. A position with no item
                        // (null) never blocks.
                        if (cells.At(x, eyePosition.y)?.IsBlocking() ?? false) { break; }
                    }

                    // Left
                    for (int x = eyePosition.x - 1; x >= 0; x--)
                    {
                        lights.At(x, eyePosition.y).Direction.Add(Utilities.Directions4.West);
                        if (cells.At(x, eyePosition.y)?.IsBlocking() ?? false) { break; }
                    }

                    // Bottom
                    for (int y = eyePosition.y + 1; y < Height; y++)
                    {
                        lights.At(eyePosition.x, y).Direction.Add(Utilities.Directions4.South);
                        if (cells.At(eyePosition.x, y)?.IsBlocking() ?? false) { break; }
                    }

                    // Top
                    for (int y = eyePosition.y - 1; y >= 0; y--)
                    {
                        lights.At(eyePosition.x, y).Direction.Add(Utilities.Directions4.North);
                        if (cells.At(eyePosition.x, y)?.IsBlocking() ?? false) { break; }
                    }
                }
            }
        }

        /// <summary>
        /// Processes game logic and notifies about game result
        /// </summary>
        private bool CheckCollisions()
        {
            // A wall collides once its used energy equals its total, for example a Wall with the
            // default Energy of 2 after its used energy reaches 2. OnCollision receives this
            // deferred query, which is evaluated again each time it is enumerated.
            var collisions = Walls.Where(e => e.TotalEnergy == e.UsedEnergy.Value);
            if (collisions.Any())
            {
                OnCollision.OnNext(collisions);
                return true;
            }

            return false;
        }

        private void CheckCompleteness()
        {
            // Counts cells that are lit or hold a wall; a lit wall is counted only once.
            var totalCellCount = lights.Values.Count(e => e.IsOn || cells.At<GridWall>(e.Position) != null);
            // Add active light sources that are not lit themselves
            totalCellCount += ActiveEyes.Count(e => !lights.At(e.Position).IsOn);
            // Example on a 5 by 5 grid: 20 lit non-wall cells, 2 unlit walls and 3 open eyes on
            // unlit cells give 25. That reaches CellsToIlluminate and fires OnCompleted.
            if (CellsToIlluminate <= totalCellCount)
            {
                OnCompleted.OnNext(this);
            }
        }

        public void Dispose()
        {
            foreach (var cell in cells) { cell.Value.Dispose(); }
            foreach (var light in lights) { light.Value.Dispose(); }
        }
    }
}
