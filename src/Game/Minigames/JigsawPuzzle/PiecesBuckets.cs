/*
 * Tracks the current groups in a list, together with a lookup from each piece to its group, and
 * Merge keeps the two in step. Setup puts every piece in a group of its own, so Count starts at
 * the number of pieces and falls by one with each merge.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Minigames.JigsawPuzzle
{
    public class PiecesBuckets
    {
        readonly List<PiecesBucket> buckets = new List<PiecesBucket>();
        readonly Dictionary<PuzzlePiece, PiecesBucket> piecesDictionary = new Dictionary<PuzzlePiece, PiecesBucket>();

        public int Count => buckets.Count;

        public void Setup(IEnumerable<PuzzlePiece> puzzlePieces)
        {
            piecesDictionary.Clear();
            // Setup replaces any earlier grouping rather than adding to it.
            buckets.Clear();

            foreach (var item in puzzlePieces)
            {
                var group = new PiecesBucket(item);

                buckets.Add(group);
                // If the same piece appears twice, the lookup keeps only the second group, but
                // both groups stay in the list and count.
                piecesDictionary[item] = group;
            }

            Debug.LogFormat("{0} items added", buckets.Count);
        }

        public PiecesBucket Get(PuzzlePiece piece)
        {
            // A piece that was never passed to Setup throws KeyNotFoundException.
            return piecesDictionary[piece];
        }

        /// <summary>
        /// Moves every piece of bucket2 into bucket1, removes bucket2 from the list and returns
        /// bucket1.
        /// </summary>
        public PiecesBucket Merge(PiecesBucket bucket1, PiecesBucket bucket2)
        {
            Debug.LogFormat("PERFORMING MERGE");

            buckets.Remove(bucket2);
            foreach (var item in bucket2)
            {
                bucket1.Add(item);
                piecesDictionary[item] = bucket1;
            }

            // A fixed group's position wins, so pieces dropped onto it take its place instead of
            // moving it.
            if (!bucket2.IsDraggable)
            {
                bucket1.Position = bucket2.Position;
            }

            return bucket1;
        }

        public PiecesBucket FirstMergeCandidate(PiecesBucket bucket)
        {
            foreach (var item in buckets)
            {
                if (item == bucket) continue;

                // Both groups must be unrotated, share a neighbour link and have positions that
                // nearly coincide.
                if (item.Rotation == 0f && item.IsNeighbor(bucket))
                {
                    // Squared distance under 0.3 means roughly 0.55 units; for example an offset
                    // of (0.4, 0.3) gives 0.25 and merges, while (0.5, 0.3) gives 0.34 and does
                    // not.
                    if ((item.Position - bucket.Position).sqrMagnitude < 0.3f)
                    {
                        return item;
                    }
                }
            }

            return null;
        }
    }
}
