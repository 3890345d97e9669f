/*
 * Keeps the state shared by the presenter and the piece controllers: how pieces are grouped, the
 * group being dragged and the one shown on top, the game and tutorial states, and the camera. The
 * presenter calls Init first, because it sets the camera and the groups that everything else
 * reads. After each drag it calls HandleMerge and then CheckVictory. Piece controllers look up
 * groups, rotate them and ask CalculateBounds for their drag limits.
 */
using Game.Utilities.StateX;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Game.Minigames.JigsawPuzzle
{
    public class JigsawPuzzleService : BaseService
    {
        private readonly PiecesBuckets Buckets = new PiecesBuckets();

        public readonly Subject<PuzzlePiece> onMerge = new Subject<PuzzlePiece>();

        /// <summary>
        /// Null while nothing is dragged; the presenter watches the change back to null to detect a
        /// drop.
        /// </summary>
        public readonly ReactiveProperty<PiecesBucket> DraggingBucket = new ReactiveProperty<PiecesBucket>();
        /// <summary>
        /// The group drawn in front; it is set by rotating or by starting a drag, and it is not
        /// cleared on release.
        /// </summary>
        public readonly ReactiveProperty<PiecesBucket> HoverBucket = new ReactiveProperty<PiecesBucket>();

        public ReactiveProperty<JigsawPuzzleStates> State { get; } = new ReactiveProperty<JigsawPuzzleStates>();
        public ReactiveProperty<TutorialStates> TutorialState { get; } = new ReactiveProperty<TutorialStates>();

        public Camera Camera { get; private set; }

        public PiecesBucket GetBucket(PuzzlePiece piece)
        {
            return Buckets.Get(piece);
        }

        public void Init(Camera mainCamera, IEnumerable<PuzzlePiece> puzzlePieces)
        {
            Camera = mainCamera;
            
            Buckets.Setup(puzzlePieces);

            onMerge.AddTo(this).NotifyUpdateTo(this);
            TutorialState.AddTo(this).NotifyUpdateTo(this);
            DraggingBucket.AddTo(this);
            HoverBucket.AddTo(this);
        }

        public override void Dispose()
        {
            base.Dispose();
            Camera = null;
        }

        /// <summary>
        /// Rotating also makes the group the hover group, so it is drawn in front.
        /// </summary>
        public void Rotate(PiecesBucket bucket, float amount)
        {
            HoverBucket.Value = bucket;
            // HandleMerge and FirstMergeCandidate accept only a rotation of exactly 0, so the sum
            // goes through DivMod(360f) so that a full turn can come back to 0.
            bucket.Rotation = (bucket.Rotation + amount).DivMod(360f);
        }

        public void HandleMerge(PuzzlePiece piece)
        {
            PiecesBucket bucket = GetBucket(piece);

            // A group that is still turned never joins others, and neither it nor the other groups
            // receive onMerge.
            if (bucket.Rotation != 0f) return;

            PiecesBucket candidateBucket;

            // Each merge folds the released group into a neighbour and continues with the grown
            // group, so a single drop can join several groups. The loop ends when none are left
            // within range.
            while ((candidateBucket = Buckets.FirstMergeCandidate(bucket)) != null)
            {
                bucket = Buckets.Merge(candidateBucket, bucket);
            }

            onMerge.OnNext(piece);
            Update();
        }

        public void CheckVictory(int groupsCountForVictory)
        {
            // Exact equality: with a target of 1 and 3 groups left, nothing changes.
            if (groupsCountForVictory == Buckets.Count)
            {
                State.Value = JigsawPuzzleStates.Victory;
            }
        }

        /// <summary>
        /// Gives the world-space rectangle that the camera sees at depth z, using the distance from
        /// the camera along z.
        /// </summary>
        public Rect CalculateBounds(float z)
        {
            var relativeDepth = Mathf.Abs(z - Camera.transform.position.z);

            // Corners come from viewport (0,0), (1,0) and (0,1), so the rectangle is the full view
            // at that depth.
            return new Rect
            {
                xMin = Camera.ViewportToWorldPoint(new Vector3(0f, 0f, relativeDepth)).x,
                xMax = Camera.ViewportToWorldPoint(new Vector3(1f, 0f, relativeDepth)).x,
                yMin = Camera.ViewportToWorldPoint(new Vector3(0f, 0f, relativeDepth)).y,
                yMax = Camera.ViewportToWorldPoint(new Vector3(0f, 1f, relativeDepth)).y,
            };
        }
    }
}
