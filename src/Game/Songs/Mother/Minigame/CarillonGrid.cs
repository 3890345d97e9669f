namespace Game.Songs.Mother.Minigame
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Game.Utilities;
	using UniRx;
	using UnityEngine;

	/// <summary>
	/// List of placed gears in a flatten 2D grid, left to right, top to bottom
	/// </summary>
	public class CarillonGrid
	{
		public readonly PlacedGridGear[] Items;
		public readonly DiagonalJoints Diagonals;
		public readonly VerticalJoints Verticals;
		public readonly HorizontalJoints Horizontals;
		/// <summary>
		/// One runtime joint per available gear, independent of the slots it may be placed in.
		/// </summary>
		public readonly IJointGear[] Joints;

		private readonly ICarillon carillon;

		public int Width => this.carillon.Width;
		public int Height => this.carillon.Height;
		public Step Lucy => this.carillon.Lucy;
		public Step[] Monsters => this.carillon.Monsters;
		public Step[] Goals => this.carillon.Goals;

		/// <summary>
		/// Holds null entries for empty slots; callers must check.
		/// </summary>
		public IEnumerable<PlacedJointGear> AllJoints => this.Diagonals.Concat(this.Verticals).Concat(this.Horizontals);

		public Subject<PlacedJointGear> OnJointPlaced { get; } = new Subject<PlacedJointGear>();
		public Subject<PlacedJointGear> OnJointUnplaced { get; } = new Subject<PlacedJointGear>();

		/// <summary>
		/// All linked gears and joints connected to Lucy at the start
		/// </summary>
		public LinkedGroup MainLinkedGroup { get; private set; } = new LinkedGroup();

		/// <summary>
		/// Rebuilt from scratch on every reset, never updated incrementally.
		/// </summary>
		private readonly HashSet<LinkedGroup> linkedGroups;

		public CarillonGrid(ICarillon carillon) {
			this.carillon = carillon;
			this.Joints = carillon.Gears.Select(e => new RuntimeJoint(e)).ToArray();
			// Cells are row-major, so index 7 in a width-3 grid is at (1, 2).
			this.Items = carillon.Cells.Select((e, index) => new PlacedGridGear(e, index % this.Width, index / this.Width)).ToArray();
			this.Diagonals = new DiagonalJoints(this.Width, this.Height);
			this.Verticals = new VerticalJoints(this.Width, this.Height);
			this.Horizontals = new HorizontalJoints(this.Width, this.Height);
			this.linkedGroups = new HashSet<LinkedGroup>();
		}

		~CarillonGrid()
		{
			this.OnJointPlaced.Dispose();
			this.OnJointUnplaced.Dispose();
		}

		/// <summary>
		/// Get the gear at the provided coordinates
		/// </summary>
		/// <param name="x">Coordinate x</param>
		/// <param name="y">Coordinate y</param>
		/// <returns>The gear at the provided coordinates, or null if out of bounds or no gear</returns>
		public PlacedGridGear At(int x, int y) {
			if (x < 0 || x >= this.Width) return null;
			if (y < 0 || y >= this.Height) return null;
			var index = x + y * this.Width;
			// Guards against a cell list shorter than Width times Height.
			if (index < 0 || index >= this.Items.Length) return null;
			return this.Items[index];
		}

		public bool IsPlaceable(int x, int y) {
			// Slot kinds are tried in this order; the first matching kind wins.
			if (this.Horizontals.IsGlobalCoordsMatching(x, y)) {
				return this.IsHorizontalPlaceable(this.Horizontals.ToLocalX(x), this.Horizontals.ToLocalY(y));
			}

			if (this.Verticals.IsGlobalCoordsMatching(x, y)) {
				return this.IsVerticalPlaceable(this.Verticals.ToLocalX(x), this.Verticals.ToLocalY(y));
			}

			if (this.Diagonals.IsGlobalCoordsMatching(x, y)) {
				// Diagonal slots are checked with the diagonal bound, which uses a Width - 1 row
				// stride.
				return this.IsDiagonalPlaceable(this.Diagonals.ToLocalX(x), this.Diagonals.ToLocalY(y));
			}

			return false;
		}

		public PlacedJointGear PutByCoordinate(IJointGear gear, int x, int y) {
			if (this.Horizontals.IsGlobalCoordsMatching(x, y)) {
				return this.PutHorizontal(gear, this.Horizontals.ToLocalX(x), this.Horizontals.ToLocalY(y));
			}

			if (this.Verticals.IsGlobalCoordsMatching(x, y)) {
				return this.PutVertical(gear, this.Verticals.ToLocalX(x), this.Verticals.ToLocalY(y));
			}

			if (this.Diagonals.IsGlobalCoordsMatching(x, y)) {
				return this.PutDiagonal(gear, this.Diagonals.ToLocalX(x), this.Diagonals.ToLocalY(y));
			}

			return null;
		}

		/// <summary>
		/// Bound is checked on the flattened index only; an x past the row end still passes if the
		/// index fits.
		/// </summary>
		public bool IsVerticalPlaceable(int x, int y) => x + y * (this.Width - 1) < this.Verticals.Length;

		public PlacedJointGear PutVertical(IJointGear gear, int x, int y) {
			if (!this.IsVerticalPlaceable(x, y)) return null;
			// A filled slot is never overwritten; the caller gets null.
			if (this.Verticals[x, y] != null) return null;
			Debug.LogFormat("Placed vertical in {0}, {1}", x, y);
			var placedGear = new PlacedJointGear(gear, CellSlotTypes.Vertical, x, y);
			this.Verticals[x, y] = placedGear;
			this.OnJointPlaced.OnNext(placedGear);
			return placedGear;
		}

		public bool IsHorizontalPlaceable(int x, int y) => x + y * this.Width < this.Horizontals.Length;

		public PlacedJointGear PutHorizontal(IJointGear gear, int x, int y) {
			if (!this.IsHorizontalPlaceable(x, y)) return null;
			if (this.Horizontals[x, y] != null) return null;
			Debug.LogFormat("Placed Horizontals in {0}, {1}", x, y);
			var placedGear = new PlacedJointGear(gear, CellSlotTypes.Horizontal, x, y);
			this.Horizontals[x, y] = placedGear;
			this.OnJointPlaced.OnNext(placedGear);
			return placedGear;
		}

		public bool IsDiagonalPlaceable(int x, int y) => x + y * (this.Width - 1) < this.Diagonals.Length;

		public PlacedJointGear PutDiagonal(IJointGear gear, int x, int y) {
			if (!this.IsDiagonalPlaceable(x, y)) return null;
			if (this.Diagonals[x, y] != null) return null;
			Debug.LogFormat("Placed Diagonals in {0}, {1}", x, y);
			var placedGear = new PlacedJointGear(gear, CellSlotTypes.Diagonal, x, y);
			this.Diagonals[x, y] = placedGear;
			this.OnJointPlaced.OnNext(placedGear);
			return placedGear;
		}

		public bool RemovePlaced(int x, int y) {
			if (this.Horizontals.IsGlobalCoordsMatching(x, y)) {
				int index = this.Horizontals.ToLocalIndex(x, y);
				// Index comes from global coordinates; the slot may be empty, which returns false.
				return this.RemovePlacedFrom(index, this.Horizontals.List);
			}

			if (this.Verticals.IsGlobalCoordsMatching(x, y)) {
				int index = this.Verticals.ToLocalIndex(x, y);
				return this.RemovePlacedFrom(index, this.Verticals.List);
			}

			if (this.Diagonals.IsGlobalCoordsMatching(x, y)) {
				int index = this.Diagonals.ToLocalIndex(x, y);
				return this.RemovePlacedFrom(index, this.Diagonals.List);
			}

			return false;
		}

		public bool RemovePlaced(PlacedJointGear gear) {
			PlacedJointGear[] list;
			switch (gear.Type) {
				case CellSlotTypes.Diagonal:
					list = this.Diagonals.List;
					break;
				case CellSlotTypes.Horizontal:
					list = this.Horizontals.List;
					break;
				case CellSlotTypes.Vertical:
					list = this.Verticals.List;
					break;
				default:
					return false;
			}

			// Looked up by reference, so a joint not in this grid returns false.
			var index = Array.IndexOf(list, gear);
			if (index == -1) return false;
			return this.RemovePlacedFrom(index, list);
		}

		private bool RemovePlacedFrom(int index, PlacedJointGear[] list) {
			if (list[index] == null) return false;
			// Listeners are told before the slot is cleared, so they can still find it.
			this.OnJointUnplaced.OnNext(list[index]);
			list[index] = null;
			return true;
		}

		public bool ApplyRotationDeltaAt(int x, int y, float deltaAngle) {
			try {
				// These sets stop the propagation from revisiting a gear or joint, which ends
				// recursion through cycles.
				var rotatedGridGears = new HashSet<PlacedGridGear>();
				var rotatedJointGears = new HashSet<PlacedJointGear>();
				// Throws if no cell is at these coordinates.
				var rotatedGear = this.Items.First(e => e.X == x && e.Y == y);
				// Checked before any angle is added, so a rejected start leaves nothing to undo.
				this.EnsureNoJointOverlaps(rotatedGear);
				rotatedGear.AddAngle(deltaAngle);
				rotatedGridGears.Add(rotatedGear);
				ResolveAndApplyAngle(x, y, deltaAngle, rotatedGridGears, rotatedJointGears);
				// Angles are gathered as pending deltas first and only committed once the whole
				// chain passed the overlap check.
				foreach (var gear in rotatedGridGears) {
					gear.ApplyAngle();
				}

				foreach (var joint in this.AllJoints) {
					if (joint != null)
						joint.ApplyAngle();
				}
				return true;
			} catch (IncompatibleAngleException) {
				// Any overlap found during propagation discards every pending delta, so a partial
				// rotation is never committed.
				this.ResetAllDeltaAngle(this.Items);
				this.ResetAllDeltaAngle(this.AllJoints);
				return false;
			}
		}

		/// <summary>
		/// Reset the rotation of the given gear, also considering the group of gears linked to it
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		/// <exception cref="InvalidOperationException">The gear isn't found</exception>
		public void ResetRotation(int x, int y) {
			var gear = this.Items.First(e => e.X == x && e.Y == y);
			// Groups are rebuilt because joints may have been placed or removed since the last
			// rotation.
			this.RebuildLinkedGroups();
			foreach (var group in this.linkedGroups) {
				// If the gear shares the linked group, it's been affected
				if (group.Contains(gear)) {
					this.ResetAllDeltaAngle(group.Gears);
				}

				// Only one gear in the group, reset it
				else if (group.Count == 1) {
					group.Gears.First().ResetAngle();
				}

				// Multiple gears in the group, figure out if they *can* be reset and continue if they're not all rotated by the same angle
				else {
					try {
						foreach (var g in group.Gears) {
							this.EnsureNoJointOverlaps(g);
						}
					} catch (IncompatibleAngleException) {
						this.ResetAllDeltaAngle(group.Gears);
						this.ResetAllDeltaAngle(group.Joints);
						continue;
					}

					// Lazy query; it is evaluated again for each check below.
					var angles = group.Gears.Select(e => e.Angle);
					if (angles.Distinct().Count() == 1) {
						// All gears share the same angle, reset them all
						foreach (var g in group.Gears) {
							g.ResetAngle();
						}

						foreach (var j in group.Joints) {
							j.ResetAngle();
						}
					}
					// All gears are positively rotated
					else if (angles.All(e => e > 0)) {
						// Rotate all gears to the lowest angle, starting at 0; rotate joints such that gears and joints are synced
						var lowestAngle = angles.Min();
						// Gears and joints move in opposite directions, so joints get the opposite
						// sign to keep teeth meshed; example, angles 90 and 180 become 0 and 90.
						this.ResetAllAndApplyAngleToValue(group.Gears, -lowestAngle);
						this.ResetAllAndApplyAngleToValue(group.Joints, lowestAngle);
					}
					// All gears are negatively rotated
					else if (angles.All(e => e < 0)) {
						// Rotate all gears to the lowest angle, starting at 0; rotate joints such that gears and joints are synced
						var lowestAngle = angles.Max();
						this.ResetAllAndApplyAngleToValue(group.Gears, -lowestAngle);
						this.ResetAllAndApplyAngleToValue(group.Joints, lowestAngle);
					}
					// Mixed angles (+,-) meaning the group isn't consistent, reset all
					else {
						this.ResetAllDeltaAngle(group.Gears);
						this.ResetAllDeltaAngle(group.Joints);
					}
				}
			}
		}

		private void ResetAllDeltaAngle(IEnumerable<IRotableGear> rotables) {
			foreach (var rotable in rotables) {
				rotable?.ResetDeltaAngle();
			}
		}

		private void ResetAllAndApplyAngleToValue(IEnumerable<IRotableGear> rotables, float value) {
			foreach (var rotable in rotables) {
				rotable.ResetDeltaAngle();
				rotable.AddAngle(value);
				rotable.ApplyAngle();
			}
		}

		/// <summary>
		/// Rebuild the entire linked gears list
		/// </summary>
		private void RebuildLinkedGroups() {
			// Also sets MainLinkedGroup as a side effect when the start cell is visited.
			this.linkedGroups.Clear();
			foreach (var item in this.Items) {
				// A cell already reached through another cell's chain keeps that group.
				var group = this.linkedGroups.FirstOrDefault(e => e.Contains(item));
				if (group == null) {
					group = new LinkedGroup();
					AddChainToGroup(item, group);
					this.linkedGroups.Add(group);
				}

				if (item.X == this.carillon.Lucy.Position.x && item.Y == this.carillon.Lucy.Position.y) {
					this.MainLinkedGroup = group;
				}
			}
		}

		/// <summary>
		/// Add every gear or joint linked from current to the group
		/// </summary>
		/// <param name="start">The gear to copy the linked chain from</param>
		/// <param name="group">The group to add to</param>
		private void AddChainToGroup(PlacedGridGear start, LinkedGroup group) {
			group.Add(start);
			// The unique queue admits each gear once, so this breadth-first walk ends even with
			// cycles.
			var queue = new UniqueQueue<PlacedGridGear>();
			queue.Enqueue(start);
			while (queue.Count > 0) {
				var currentItem = queue.Dequeue();
				foreach (var joint in this.AllJoints.Where(e => e != null && e.IsAdjacent(currentItem.X, currentItem.Y))) {
					group.Add(joint);
					foreach (var item in this.Items) {
						if (!joint.IsAdjacent(item.X, item.Y)) continue;
						// Enqueue returns false for a gear already seen, so it is added only once.
						if (queue.Enqueue(item)) {
							group.Add(item);
						}
					}
				}
			}
		}

		private void ResolveAndApplyAngle(int x, int y, float angle, HashSet<PlacedGridGear> gridGears,
										  HashSet<PlacedJointGear> jointGears) {
			foreach (var jointGear in this.AllJoints) {
				if (jointGear == null) continue;
				if (!jointGear.IsAdjacent(x, y)) continue;
				// A joint already turned in this pass is skipped, which also ends recursion.
				if (!jointGears.Add(jointGear)) continue;
				// Joints turn opposite to the gear that drives them; the multiplier scales both
				// sides equally.
				jointGear.AddAngle(-angle * jointGear.RotationMultiplier);
				foreach (var gridGear in jointGear.GetLinked(this.Items)) {
					// The driving gear is skipped so it doesn't receive its own delta twice.
					if (gridGear.X == x && gridGear.Y == y) continue;
					this.EnsureNoJointOverlaps(gridGear);
					// Delta is added for each joint reaching this gear, but recursion only follows
					// its first visit.
					gridGear.AddAngle(angle * jointGear.RotationMultiplier);
					if (gridGears.Add(gridGear)) {
						ResolveAndApplyAngle(gridGear.X, gridGear.Y, angle * jointGear.RotationMultiplier, gridGears,
							jointGears);
					}
				}
			}
		}

		/// <summary>
		/// Tests that the given gear doesn't have a joint in between other joints
		/// </summary>
		/// <param name="gear">The gear to test</param>
		/// <exception cref="IncompatibleAngleException">If the gear has a joint in between other joints</exception>
		private void EnsureNoJointOverlaps(PlacedGridGear gear) {
			// A gear with no diagonal neighbour can't overlap, so this returns early.
			var diagonals = this.Diagonals.List.Where(e => e != null && e.IsAdjacent(gear.X, gear.Y));
			if (diagonals.Count() == 0) return;
			if (this.Verticals.Where(e => e != null && e.IsAdjacent(gear.X, gear.Y))
			    .Concat(this.Horizontals.Where(e => e != null && e.IsAdjacent(gear.X, gear.Y)))
			    .Any(e => diagonals.Any(d => d.IsJointNear(e)))) {
				// Throws when a diagonal joint sits next to a vertical or horizontal joint on the
				// same gear; callers catch this to roll back.
				throw new IncompatibleAngleException();
			}
		}

		/// <summary>
		/// Get all steps possible from the start
		/// </summary>
		public HashSet<Step> GetPaths(Step start) {
			var queue = new Queue<Step>();
			queue.Enqueue(start);
			// The start is counted as reached even if no gear is at its position.
			var paths = new HashSet<Step> { start };
			int iterations = 0;
			while (queue.Count > 0) {
				var step = queue.Dequeue();
				var gear = this.At(step.Position.x, step.Position.y);
				// Off-grid or empty cells end that branch.
				if (gear == null) continue;
				foreach (var direction in gear.GetDirections(step.Direction)) {
					var newStep = new Step(step.Position, direction);
					if (paths.Add(newStep)) {
						// The next step enters the neighbour cell from the opposite side, so the
						// neighbour is asked which exits connect to that entry.
						queue.Enqueue(new Step(step.Position + direction.ToVector2(), direction.Mirror()));
					}
				}

				iterations++;
				// Hard cap against a runaway search; it throws rather than returning a partial
				// path set.
				if (iterations > 10000) {
					throw new Exception("Too many iterations");
				}
			}

			return paths;
		}

		public bool CheckConnected(Step start, Step end) {
			// End must match both position and entry direction to count.
			return this.GetPaths(start).Contains(end);
		}
	}
}
