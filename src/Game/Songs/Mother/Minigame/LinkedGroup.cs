/*
 * Holds the gears and joints that CarillonGrid links together. Duplicates are ignored, and Count
 * counts gears only.
 */
namespace Game.Songs.Mother.Minigame
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A set of gears and joints that are linked together
	/// </summary>
	public class LinkedGroup
	{
		private readonly HashSet<PlacedGridGear> gears = new HashSet<PlacedGridGear>();
		private readonly HashSet<PlacedJointGear> joints = new HashSet<PlacedJointGear>();

		public IEnumerable<PlacedJointGear> Joints => this.joints;
		public IEnumerable<PlacedGridGear> Gears => this.gears;

		public int Count => this.gears.Count;

		public void Add(PlacedGridGear gear) { this.gears.Add(gear); }

		public void Add(PlacedJointGear joint) { this.joints.Add(joint); }

		/// <summary>
		/// Takes the interface type, so LINQ scans the set with default equality rather than using
		/// its hash lookup.
		/// </summary>
		public bool Contains(IPlacedGridGear gear) { return this.gears.Contains<IPlacedGridGear>(gear); }

		public bool Contains(IPlacedJointGear joint) { return this.joints.Contains<IPlacedJointGear>(joint); }
	}
}
