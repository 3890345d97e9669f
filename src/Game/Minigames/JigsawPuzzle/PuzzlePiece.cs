/*
 * Asset that describes one piece: whether the player may drag it and which pieces it joins to,
 * plus a hover flag that its controller sets at runtime.
 */
using UnityEngine;

namespace Game.Minigames.JigsawPuzzle
{
    [CreateAssetMenu(fileName = "PuzzlePiece", menuName = "CoS/Jigsaw Puzzle/Puzzle Piece")]
    public class PuzzlePiece : ScriptableObject
    {
        [SerializeField]
        protected bool isDraggable = false;

        [SerializeField]
        protected PuzzlePiece[] neighbors;

        public bool IsDraggable => isDraggable;
        public bool IsHover { get; set; }

        public bool IsNeighbor(PuzzlePiece other)
        {
            // Array.IndexOf returns -1 when the piece is absent and throws if neighbors is null.
            return System.Array.IndexOf(neighbors, other) != -1;
        }
    }
}
