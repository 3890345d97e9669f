using System;
using System.Collections;
using MimeDex.EventSystem;
using UnityEngine;

namespace Game
{
    /// <summary>Whether the player's agent walks.</summary>
    public enum PlayerStateMachine
    {
        IDLE,
        MOVING
    }

    /// <summary>
    /// The player's walking: to a destination through its PolyNavAgent, at MoveSpeed or, while its CharacterMovementController
    /// runs, at RunSpeed. Every new destination raises OnMoveStart and OnPlayerChangeDestination; a stop or an arrival OnMoveEnd.
    /// </summary>
    [RequireComponent(typeof(PolyNavAgent))]
    public class PlayerController : MonoBehaviour
    {
        /// <summary>A walk to a destination that can be waited on (IsRunning) and stopped; a new destination ends it.</summary>
        public class Movement
        {
            internal PolyNavAgent agent;

            public Movement(Vector2 destination)
            {
                Destination = destination;
            }

            public Vector2 Destination { get; }

            public bool IsRunning { get; internal set; }

            public void Stop()
            {
                if (IsRunning)
                {
                    IsRunning = false;
                    agent.Stop();
                }
            }
        }

        public static event Action OnMoveStart;
        public static event Action OnMoveEnd;
        public static event Action<Vector2> OnPlayerChangeDestination;

        public float MoveSpeed = 3.5f;
        public float RunSpeed = 7f;

        [NonSerialized] public PolyNavAgent agent;

        private CharacterMovementController movement;
        private Animator animator;
        private Movement active;

        public PlayerStateMachine State => agent.hasPath ? PlayerStateMachine.MOVING : PlayerStateMachine.IDLE;

        /// <summary>The joypad's left stick.</summary>
        public Vector2 InputAxis => IControl.Actions.Direction.Value;

        /// <summary>The walk animation's speed.</summary>
        public float ActualSpeed
        {
            set
            {
                if (animator != null)
                {
                    animator.SetFloat("Speed", value);
                }
            }
        }

        private void Awake()
        {
            agent = GetComponent<PolyNavAgent>();
            movement = GetComponent<CharacterMovementController>();
            animator = GetComponentInChildren<Animator>();
        }

        private void Update()
        {
            if (agent.hasPath)
            {
                ApplySpeed();
            }
        }

        public void SetDestination(Vector3 point)
        {
            Cancel();
            Go(point);
        }

        /// <summary>Walks the movement to its destination; it ends on arrival, on Stop or on a new destination.</summary>
        public IEnumerator RunMovement(Movement walk)
        {
            Cancel();
            active = walk;
            walk.agent = agent;
            walk.IsRunning = true;
            Go(walk.Destination);
            while (walk.IsRunning && agent.hasPath)
            {
                yield return null;
            }
            walk.IsRunning = false;
        }

        private void Cancel()
        {
            if (active != null)
            {
                active.IsRunning = false;
                active = null;
            }
        }

        private void Go(Vector2 point)
        {
            OnMoveStart?.Invoke();
            OnPlayerChangeDestination?.Invoke(point);
            ApplySpeed();
            ActualSpeed = 1f;
            agent.SetDestination(point, _ =>
            {
                ActualSpeed = 0f;
                OnMoveEnd?.Invoke();
            });
        }

        private void ApplySpeed()
        {
            agent.maxSpeed = movement != null && movement.IsRunning ? RunSpeed : MoveSpeed;
        }
    }
}
