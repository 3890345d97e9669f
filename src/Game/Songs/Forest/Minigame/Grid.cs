/*
 * A dictionary keyed by cell position. Its At lookups return the default value for a missing cell
 * instead of throwing, and the typed At<V> also returns null when the stored item is of another
 * type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
	public class Grid<T> : Dictionary<Vector2Int, T>
	{
		public T At(Vector2Int pos)
		{
			if (!ContainsKey(pos)) return default(T);
			return this[pos];
		}
		public T At(int x, int y)
		{
			var pos = new Vector2Int(x, y);
			return At(pos);
		}

		public V At<V>(Vector2Int pos) where V : class, T
		{
			return At(pos) as V;
		}

		public V At<V>(int x, int y) where V : class, T
		{
			var pos = new Vector2Int(x, y);
			return At<V>(pos);
		}
	}
}
