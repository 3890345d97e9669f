/*
 * Controls the stand-alone tutorial piece, which moves its own transform instead of a shared
 * group. The input it accepts depends on the service's TutorialState: turning in Rotating,
 * dragging in Dragging. Entering Rotating places it at a preset position and angle. Setup must run
 * after the service has its camera and before dragging, because it computes the clamp bounds.
 */
using DG.Tweening;
using MimeDex.Extensions;
using Game.UI;
using Game.Utilities;
using Game.Utilities.StateX;
using System;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace Game.Minigames.JigsawPuzzle
{
    public class TutorialPieceController : MonoBehaviour
    {
        private readonly JigsawPuzzleService service = StateManager.Put<JigsawPuzzleService>();

        [SerializeField]
        protected Collider2D clickCollider;

        [SerializeField]
        protected Transform rotator;

        [SerializeField]
        protected LayerMask layerMask;

        [Header("Rotation params")]
        [SerializeField]
        protected Vector3 rotationPosition;

        [SerializeField]
        protected float rotationRotation;

        [Header("Actions")]
        [SerializeField]
        [ActionButton("Align Rotator")]
        protected string AlignRotator;

        [Header("Sounds")]
        [SerializeField]
        protected AudioInfo GrabSound;

        [SerializeField]
        protected AudioInfo RotateSound;

        private Vector2 clickPosition;
        private Rect bounds;
        private JigsawCursor cursor;

        public bool IsHover { get; private set; }
        public bool IsDragging { get; private set; }
        /// <summary>
        /// Stored on the rotator's local z angle, not on the transform itself.
        /// </summary>
        public float Rotation { get => rotator.localEulerAngles.z; set => rotator.localEulerAngles = new Vector3(0f, 0f, value); }

        private void Awake()
        {
            // The subscription is made in Awake, so state changes from the start are received.
            service.TutorialState.Subscribe(OnChangeState).AddTo(this);

            cursor = new JigsawCursor();
        }

        void OnChangeState(TutorialStates state)
        {
            if (state == TutorialStates.Rotating)
            {
                transform.localPosition = rotationPosition;
                Rotation = rotationRotation;
            }
        }

        public void Setup()
        {
            bounds = service.CalculateBounds(transform.position.z);
        }

        private void Update()
        {
            Vector2 mousePosition = cursor.position;

            IsHover = IsMouseOver(mousePosition);

            if (service.TutorialState.Value == TutorialStates.Rotating)
            {
                UpdateRotation();
            }
            else if (service.TutorialState.Value == TutorialStates.Dragging)
            {
                UpdateDragStart(mousePosition);
                UpdateDragging(mousePosition);
            }

            // The hover scale applies in every tutorial state, not only while the piece accepts
            // input.
            var scale = IsHover ? Vector3.one * 1.02f : Vector3.one;
            rotator.localScale = Vector3.MoveTowards(rotator.localScale, scale, 0.005f);
        }

        private void UpdateDragging(Vector3 mousePosition)
        {
            if (!IsDragging) return;

            if (cursor.IsInputForDragEnd)
            {
                IsDragging = false;
                // Sets the cursor's dragging look directly, because this piece is never placed in
                // DraggingBucket.
                JigsawCursor.SetDragging(false);
            }

            var position = (Vector2)mousePosition + clickPosition;
            var localPosition = rotator.localPosition;
            // Same clamp as the main pieces: the rotator's world position is kept within the
            // camera bounds from Setup.
            var x = Mathf.Clamp(position.x + localPosition.x, bounds.xMin + localPosition.x, bounds.xMax) - localPosition.x;
            var y = Mathf.Clamp(position.y + localPosition.y, bounds.yMin, bounds.yMax) - localPosition.y;
            transform.position = new Vector3(x, y, transform.position.z);
        }

        private void UpdateDragStart(Vector3 mousePosition)
        {
            if (cursor.IsInputForDragStart && IsHover)
            {
                GrabSound.Play();
                IsDragging = true;
                JigsawCursor.SetDragging(true);
                clickPosition = (Vector2)transform.position - (Vector2)mousePosition;
            }
        }

        private void UpdateRotation()
        {
            // Unlike the main pieces, turning works only while hovered.
            if (!IsHover) return;

            if (cursor.IsInputForClockwiseRotation)
            {
                RotateSound.Play();
                // Clockwise subtracts 90 degrees, the same direction convention as the main
                // pieces.
                Rotation = (Rotation - 90).DivMod(360f);
            }
            else if (cursor.IsInputForCounterClockwiseRotation)
            {
                RotateSound.Play();
                Rotation = (Rotation + 90).DivMod(360f);
            }
        }

        private bool IsMouseOver(Vector3 cursorPosition)
        {
            // True only when the collider found at the point is this piece's own one.
            return Physics2D.OverlapPoint(cursorPosition, layerMask.value) == clickCollider;
        }
    }
}
