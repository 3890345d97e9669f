/*
 * Holds the shared state of the eyes minigame: its status, the wrapped grid and the joypad
 * pointer. Setup wraps the grid, maps grid collisions to Failure and completion to Success, and
 * then sets Preparing. Grid is null until Setup runs.
 */
using System;
using System.Collections.Generic;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    public class EyesService : BaseService
    {
        public ReactiveProperty<Statuses> Status { get; } = new ReactiveProperty<Statuses>();
        public ActiveEyesGrid Grid { get; private set; }
        public Vector2IntReactiveProperty JoypadPointer { get; } = new Vector2IntReactiveProperty();

        public void Setup(IEyesGrid grid)
        {
            Grid = new ActiveEyesGrid(grid);
            // AddTo ties these subscriptions to the service, so disposing the service ends them.
            Grid.OnCollision.Subscribe(OnCollision).AddTo(this);
            Grid.OnCompleted.Subscribe(OnCompleted).AddTo(this);
            Status.Value = Statuses.Preparing;
        }

        private void OnCollision(IEnumerable<GridWall> walls)
        {
            // Only a Playing game can fail, so collisions during Tutorial or after an outcome
            // leave the status unchanged.
            if(Status.Value == Statuses.Playing)
                Status.Value = Statuses.Failure;
        }

        private void OnCompleted(ActiveEyesGrid grid)
        {
            if (Status.Value == Statuses.Playing)
                Status.Value = Statuses.Success;
        }

        public bool Toggle(GridEye eye)
        {
            return Grid.Toggle(eye);
        }

        public void Restart()
        {
            Grid.Reset();
        }

        public void Free()
        {
            // Grid is null if Setup never ran, and the null check covers that case.
            Grid?.Dispose();
            Status.Dispose();
        }
    }
}
