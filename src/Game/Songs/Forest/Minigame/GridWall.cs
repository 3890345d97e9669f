/*
 * A cell that always blocks light. Its UsedEnergy follows the count of the given light's Direction
 * collection, so each direction added there changes it. Reset leaves it untouched because that
 * count belongs to the light. Subscribers receive the wall itself for every UsedEnergy change.
 */
using System;
using UniRx;
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    public class GridWall : IGridItem
    {
        public int TotalEnergy { get; private set; }

        public Vector2Int Position { get; private set; }

        public ReadOnlyReactiveProperty<int> UsedEnergy { get; private set; }


        public GridWall(Vector2Int position, int totalEnergy, EyeLight light)
        {
            Position = position;
            TotalEnergy = totalEnergy;
            // Only changes in the count are observed, so the value moves only when directions are
            // added or removed.
            UsedEnergy = light.Direction.ObserveCountChanged().ToReadOnlyReactiveProperty();
        }

        public void Reset()
        {

        }

        public bool IsBlocking()
        {
            return true;
        }

        public IDisposable Subscribe(IObserver<IGridItem> observer)
        {
            return UsedEnergy.Subscribe(e => observer.OnNext(this));
        }

        public void Dispose()
        {
            UsedEnergy.Dispose();
        }
    }
}
