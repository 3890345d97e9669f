/*
 * Provides a ReactiveProperty for Vector2Int whose x and y can be set on their own, with a
 * component-wise comparer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace UniRx
{
    internal sealed class Vector2IntEqualityComparer : IEqualityComparer<Vector2Int>
    {
        public static Vector2IntEqualityComparer Current { get; } = new Vector2IntEqualityComparer();

        public bool Equals(Vector2Int self, Vector2Int vector) => self.x.Equals(vector.x) && self.y.Equals(vector.y);

        /// <summary>
        /// The shift binds tighter than XOR, so the hash is x ^ (y &lt;&lt; 2). For (1, 1) that is
        /// 1 ^ 4 = 5.
        /// </summary>
        public int GetHashCode(Vector2Int obj) => obj.x.GetHashCode() ^ obj.y.GetHashCode() << 2;
    }
    
    public class Vector2IntReactiveProperty : ReactiveProperty<Vector2Int>
    {
        public Vector2IntReactiveProperty() { }
        public Vector2IntReactiveProperty(Vector2Int initialValue) : base(initialValue) { }

        /// <summary>
        /// Setting one component builds a new vector that keeps the other component and assigns it
        /// to Value.
        /// </summary>
        public int x { get => Value.x; set => Value = new Vector2Int(value, Value.y); }
        public int y { get => Value.y; set => Value = new Vector2Int(Value.x, value); }

        protected override IEqualityComparer<Vector2Int> EqualityComparer => Vector2IntEqualityComparer.Current;
    }
}
