/*
 * A group of pieces that move and turn as one unit; the position and rotation belong to the set,
 * not to the individual pieces.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Minigames.JigsawPuzzle
{
    public class PiecesBucket : HashSet<PuzzlePiece>
    {
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }

        public bool IsHover => this.Any(e => e.IsHover);

        public PiecesBucket(PuzzlePiece piece)
        {
            Add(piece);
        }

        /// <summary>
        /// A group containing even one fixed piece becomes fixed as a whole.
        /// </summary>
        public bool IsDraggable => this.All(e => e.IsDraggable);

        /// <summary>
        /// Checks the neighbour lists of this group's pieces for pieces of the other group, so the
        /// result depends on which group is asked if the lists are not mutual.
        /// </summary>
        public bool IsNeighbor(PiecesBucket other)
        {
            foreach (var item in other)
            {
                if (this.Any(e => e.IsNeighbor(item))) return true;
            }
            return false;
        }
    }
}
