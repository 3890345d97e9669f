/*
 * Stores a set of nine numpad-style directions as bits and enumerates the set in ascending
 * direction order.
 */
namespace Game.Songs.Mother.Minigame
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using MimeDex.EventSystem;
	using UnityEngine;

	[Serializable]
	public class DirectionMask : IEnumerable<Directions>
	{
		[MaskList("SouthWest (1)", "South (2)", "SouthEast (3)", "West (4)", "None (5)", "East (6)", "NorthWest (7)",
			"North (8)", "NorthEast (9)")]
		public int Value;


		public DirectionMask(params Directions[] directions) {
			foreach (var d in directions) this.Add(d);
		}

		/// <summary>
		/// Direction n uses bit n - 1, so South (2) is 2 and East (6) is 32; a mask holding South
		/// and East has the value 34.
		/// </summary>
		public bool Has(Directions direction) { return (this.Value & (1 << ((int)direction - 1))) != 0; }

		public void Add(Directions direction) { this.Value |= (1 << ((int)direction - 1)); }

		public IEnumerator<Directions> GetEnumerator() {
			for (int i = 1; i <= 9; i++) {
				var direction = (Directions)i;
				if (Has(direction)) {
					yield return direction;
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			for (int i = 1; i <= 9; i++) {
				var direction = (Directions)i;
				if (Has(direction)) {
					yield return direction;
				}
			}
		}
	}
}
