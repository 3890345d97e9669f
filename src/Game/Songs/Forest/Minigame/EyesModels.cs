/*
 * Holds the puzzle's data types. Wall is the serialisable layout entry, with energy 2 unless set.
 * EyeLight is one cell's light state and is on while any ray direction is recorded in it.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Game.Songs.Forest.Minigame
{
    [Serializable]
    public class Wall : IWall
    {
        public Vector2Int Position { get { return position; } }
        public int Energy { get { return energy; } }

        [SerializeField]
        protected Vector2Int position;
        [SerializeField]
        protected int energy = 2;
    }

    public class EyeLight : System.IDisposable, IObservable<bool>
    {
        public Vector2Int Position;
        public ReactiveCollection<Utilities.Directions4> Direction = new ReactiveCollection<Utilities.Directions4>();
        public bool IsOn { get { return Direction.Count > 0; } }

        public EyeLight(Vector2Int position)
        {
            Position = position;
        }

        public void Dispose() { Direction.Dispose(); }

        /// <summary>
        /// Observers get true or false each time the number of rays changes: going from 0 to 1
        /// gives true, and going from 2 to 1 gives true again.
        /// </summary>
        public IDisposable Subscribe(IObserver<bool> observer)
        {
            return Direction.ObserveCountChanged()
                            .Select(e => e > 0)
                            .Subscribe(observer);
        }
    }
}
