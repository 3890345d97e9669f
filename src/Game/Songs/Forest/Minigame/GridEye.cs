/*
 * An eye cell with an Active flag that never blocks light. Reset turns it off. Subscribers receive
 * the eye itself for every Active value, starting with the current one when they subscribe.
 */
using System;
using UniRx;
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    public class GridEye : IGridItem
    {
        public ReactiveProperty<bool> Active { get; private set; }

        public Vector2Int Position { get; private set; }

        public GridEye(Vector2Int position)
        {
            Position = position;
            Active = new ReactiveProperty<bool>();
        }

        public void Reset()
        {
            Active.Value = false;
        }

        public bool IsBlocking()
        {
            return false;
        }

        public IDisposable Subscribe(IObserver<IGridItem> observer)
        {
            return Active.Subscribe(e => observer.OnNext(this));
        }

        public void Dispose()
        {
            Active.Dispose();
        }
    }
}
