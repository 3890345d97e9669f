/*
 * Controls the scene object of one piece. Each Update reads cursor input to rotate a single piece
 * or to drag the piece's whole group, and writes the result into the group held by the service.
 * LateUpdate then copies the group's position and rotation back onto the transform, so every piece
 * in a group follows a drag started on any one of them. Setup happens once, on the first switch to
 * Gameplay. Reactions to the dragging group, the hover group and merges update sorting order,
 * layers, sounds and events.
 */
using DG.Tweening;
using MimeDex.Extensions;
using Game.UI;
using Game.Utilities;
using Game.Utilities.StateX;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace Game.Minigames.JigsawPuzzle
{
    public class PuzzlePieceController : MonoBehaviour
    {
        private readonly JigsawPuzzleService service = StateManager.Put<JigsawPuzzleService>();

        [SerializeField]
        protected PuzzlePiece piece;

        [SerializeField]
        protected Collider2D clickCollider;

        [SerializeField]
        protected Transform rotator;

        [SerializeField]
        protected Renderer sprite;

        [SerializeField]
        protected LayerMask layerMask;

        /// <summary>
        /// Layer used while the group is fixed or the game is not in gameplay, so the pieces
        /// raycast does not hit it.
        /// </summary>
        [SerializeField]
        protected string staticLayerName;

        [SerializeField]
        protected string draggableLayerName = "Ground";

        [SerializeField]
        [ActionButton("Align Rotator")]
        protected string AlignRotator;

        [Header("Sounds")]
        [SerializeField]
        protected AudioInfo GrabSound;

        [SerializeField]
        protected AudioInfo DropSound;

        [SerializeField]
        protected AudioInfo RotateSound;

        [Header("Events")]
        [SerializeField]
        protected UnityEvent dragStarted;

        [SerializeField]
        protected UnityEvent dragEnded;

        [SerializeField]
        protected BooleanUnityEvent canDrag;

        private bool isDragging;
        private Vector2 clickPosition;
        private Rect bounds;
        /// <summary>
        /// The group size at which the drop sound last played, so the sound plays only when the
        /// group grows.
        /// </summary>
        private int oldGroupCount = 1;
        private JigsawCursor cursor;

        public PuzzlePiece Piece => piece;

        /// <summary>
        /// Looked up on every access, because a merge can move this piece into a different group.
        /// </summary>
        private PiecesBucket Group => service.GetBucket(Piece);

        private void Start()
        {
            // First completes after the first match, so SetupPiece runs only once even if the
            // state comes back to Gameplay.
            service.State.First(e => e == JigsawPuzzleStates.Gameplay).Subscribe(SetupPiece).AddTo(this);
            // At Ready the state is not yet Gameplay, so this gives the collider the static layer
            // until setup.
            service.State.First(e => e == JigsawPuzzleStates.Ready).Take(1).Subscribe(p => UpdateIsDraggable()).AddTo(this);

            cursor = new JigsawCursor();
        }

        void SetupPiece(JigsawPuzzleStates state)
        {
            bounds = service.CalculateBounds(transform.position.z);

            var group = Group;

            // The comparison uses Group at the time each value arrives, not the group captured
            // above, so it stays correct after merges.
            service.DraggingBucket.Subscribe(g => OnDraggingChanged(g == Group)).AddTo(this);
            service.HoverBucket.Subscribe(g => UpdateSortingOrder(g == Group)).AddTo(this);
            service.onMerge.Subscribe(UpdateOnMerge).AddTo(this);

            group.Position = transform.position;
            // Snaps down to a multiple of 90: the int cast truncates and the integer division
            // drops the rest, so 179.9 gives 179, then 1, then 90, and 89.9 gives 0.
            group.Rotation = (int)rotator.eulerAngles.z / 90 * 90;

            // Repeated here because the layer check needs Gameplay, which has only just started.
            UpdateIsDraggable();
        }

        private void Update()
        {
            if (service.State.Value != JigsawPuzzleStates.Gameplay) return;

            var group = Group;

            // Fixed groups never react to hover, rotation or dragging.
            if (!group.IsDraggable) return;

            Vector2 mousePosition = cursor.position;

            Piece.IsHover = IsMouseOver(mousePosition);

            // Rotation is read before the drag, so a piece can be turned while it is held.
            UpdateRotation(group, mousePosition);
            UpdateDragStart(group, mousePosition);
            UpdateDragging(group, mousePosition);
        }

        void UpdateOnMerge(PuzzlePiece piece)
        {
            // Every controller receives the event, but only the piece passed to HandleMerge plays
            // the sound, and only when its group got bigger.
            if (piece == Piece && Group.Count > oldGroupCount)
            {
                DropSound.Play();
                oldGroupCount = Group.Count;
            }
            UpdateIsDraggable();
        }

        private void UpdateDragging(PiecesBucket group, Vector3 mousePosition)
        {
            if (!isDragging) return;

            // Clearing DraggingBucket is what makes the presenter attempt the merge; the position
            // is still updated once more below.
            if (cursor.IsInputForDragEnd)
            {
                isDragging = false;
                service.DraggingBucket.Value = null;
            }

            // clickPosition keeps the grab point under the cursor instead of snapping the group's
            // origin to it.
            var position = (Vector2)mousePosition + clickPosition;
            var localPosition = rotator.localPosition;
            // Clamps the rotator's world position (the group position plus the rotator's local
            // offset) to the camera bounds, then takes the offset back off. For y bounds of -5..5
            // with an offset of 1, a target of 4.5 becomes 5.5, is clamped to 5 and is stored as
            // 4.
            position.x = Mathf.Clamp(position.x + localPosition.x, bounds.xMin + localPosition.x, bounds.xMax) - localPosition.x;
            position.y = Mathf.Clamp(position.y + localPosition.y, bounds.yMin, bounds.yMax) - localPosition.y;
            group.Position = position;
        }

        private void UpdateDragStart(PiecesBucket group, Vector3 mousePosition)
        {
            // Each piece tests its own collider, so a group can be grabbed by any of its pieces.
            if (cursor.IsInputForDragStart && IsMouseOver(mousePosition))
            {
                GrabSound.Play();
                isDragging = true;
                service.DraggingBucket.Value = group;
                clickPosition = group.Position - (Vector2)mousePosition;
            }
        }

        private void UpdateRotation(PiecesBucket group, Vector3 mousePosition)
        {
            // Only single pieces turn; a merged group keeps its rotation.
            if (group.Count > 1) return;

            // Turning needs the cursor over this piece, or a drag already under way.
            if (!IsMouseOver(mousePosition) && !isDragging) return;

            if (cursor.IsInputForCounterClockwiseRotation)
            {
                service.Rotate(group, 90);
                RotateSound.Play();
            }
            else if (cursor.IsInputForClockwiseRotation)
            {
                service.Rotate(group, -90);
                RotateSound.Play();
            }
        }

        private bool IsMouseOver(Vector3 mousePosition)
        {
            // True only when the collider that OverlapPoint returns at that point is this piece's
            // own one.
            return Physics2D.OverlapPoint(mousePosition, layerMask.value) == clickCollider;
        }

        void UpdateSortingOrder(bool isHover)
        {
            // Draggable groups come to the front with sortingOrder 10 and a slight shift toward
            // the camera when hovered.
            if (Group.IsDraggable)
            {
                sprite.sortingOrder = isHover ? 10 : 0;
                transform.position = new Vector3(transform.position.x, transform.position.y, isHover ? -0.01f : 0);
            }
            else
            {
                // Fixed groups stay behind; a draggable piece that has joined a fixed group sits
                // at -2, above fixed pieces at -3.
                sprite.sortingOrder = Piece.IsDraggable ? -2 : -3;
                transform.position = new Vector3(transform.position.x, transform.position.y, isHover ? 0.01f : 0);
            }
        }

        void UpdateIsDraggable()
        {
            canDrag.Invoke(Group.IsDraggable);
            UpdateSortingOrder(Group == service.HoverBucket.Value);
            // Only draggable groups during gameplay get the layer that drag and hover detection
            // use.
            clickCollider.gameObject.layer = LayerMask.NameToLayer(Group.IsDraggable && service.State.Value == JigsawPuzzleStates.Gameplay ? draggableLayerName : staticLayerName);
        }

        void OnDraggingChanged(bool value)
        {
            if (value)
            {
                // The dragged group also becomes the hover group, so it is drawn above the others.
                service.HoverBucket.Value = Group;
                dragStarted.Invoke();
            }
            else
            {
                dragEnded.Invoke();
            }
        }

        /// <summary>
        /// Runs after every Update, so whichever piece of the group moved it, all its pieces take
        /// the final position in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            if (service.State.Value != JigsawPuzzleStates.Gameplay) return;

            var group = Group;

            transform.position = new Vector3(group.Position.x, group.Position.y, transform.position.z);
            rotator.eulerAngles = new Vector3(0, 0, group.Rotation);

            var visor = rotator.GetChild(0);
            // Hovered draggable groups grow to 1.02 at 0.005 per frame, which takes four frames
            // from 1.
            var scale = group.IsHover && group.IsDraggable ? Vector3.one * 1.02f : Vector3.one;
            // A single piece scales its rotator, while a grouped piece scales the rotator's first
            // child and resets the rotator.
            if (group.Count == 1)
            {
                visor.localScale = Vector3.one;
                rotator.localScale = Vector3.MoveTowards(rotator.localScale, scale, 0.005f);
            }
            else
            {
                rotator.localScale = Vector3.one;
                visor.localScale = Vector3.MoveTowards(visor.localScale, scale, 0.005f);
            }
        }
    }
}
