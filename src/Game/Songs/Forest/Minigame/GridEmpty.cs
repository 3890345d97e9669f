/*
 * A cell that light passes through. IsBlocking never blocks but marks the cell lit as a side
 * effect, and Reset unlights it. Subscribers receive the cell itself for every Enlighted value.
 */
using System;
using UniRx;
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    public class GridEmpty : IGridItem
    {
        public ReactiveProperty<bool> Enlighted { get; private set; }

        public Vector2Int Position { get; private set; }
        public bool IsEnlighted => Enlighted.Value;

        public GridEmpty(Vector2Int position)
        {
            Position = position;
            Enlighted = new ReactiveProperty<bool>();
        }

        public void Reset()
        {
            Enlighted.Value = false;
        }

        public bool IsBlocking()
        {
            // Being asked whether it blocks is what lights the cell, so a cell stays lit until
            // Reset.
            Enlighted.Value = true;
            return false;
        }

        public IDisposable Subscribe(IObserver<IGridItem> observer)
        { 
            // A UniRx ReactiveProperty sends its current value on subscribe, so the observer is
            // notified once right away.
            return Enlighted.Subscribe(e => observer.OnNext(this));
        }

        public void Dispose()
        {
            Enlighted.Dispose();
        }
    }
}
