/*
 * Moves the player straight from stick input while the input mode is Joypad and keeps it inside
 * the PolyNav walkable area. It does nothing unless the player is IDLE and the joypad state is
 * Idle. A lock, a non-Idle joypad state or a small stick deflection resets the speed to zero.
 * Walking or running is chosen from the stick magnitude and passed on to PlayerRunning when that
 * component is enabled.
 */
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using TMPro;
using Game.UI;

namespace Game.Player
{
	[RequireComponent(typeof(PlayerRunning), typeof(PlayerController))]
	public class PlayerJoypadMovement : MonoBehaviour
	{
		[SerializeField] protected float Acceleration = 0.1f;

		private PlayerController player;
		private PlayerRunning running;

		private void Start()
		{
			IControl.OnInputChanged += OnInputChanged;
			OnInputChanged();

			player = GetComponent<PlayerController>();
			running = GetComponent<PlayerRunning>();
		}

		private void OnDestroy()
		{
			IControl.OnInputChanged -= OnInputChanged;
		}

		private void OnInputChanged()
		{
			enabled = IControl.Mode == IControl.Modes.Joypad;
		}

		private void Update()
		{
			if (GameStateHandler.WasIdling)
				return;

			if (player.State != PlayerStateMachine.IDLE)
				return;

			if (Global<JoypadStateManager>.Instance.State != JoypadStates.Idle)
			{
				ResetMovement();
				return;
			}

			if (Global<PlayerState>.Instance.Locked)
			{
				ResetMovement();
				return;
			}

			Vector2 direction = player.InputAxis;
			float magnitude = direction.magnitude;

			// Dead zone: magnitude under 0.2 stops movement, above 0.99 runs, and for example 0.6
			// walks.
			if (magnitude < 0.2f)
			{
				ResetMovement();
				return;
			}

			bool isRunning = magnitude > 0.99f;
			if (running != null && running.enabled)
			{
				running.SetRunning(isRunning);
			}
			else
			{
				isRunning = false;
			}

			// Speed is per frame: speed times Time.deltaTime.
			float speed = player.MoveSpeed * Time.deltaTime;
			if (isRunning)
				speed = player.RunSpeed * Time.deltaTime;

			ApplyMovement(direction, speed);
		}

		private void ResetMovement()
		{
			running?.SetRunning(false);
			player.ActualSpeed = 0f;
		}

		private void ApplyMovement(Vector2 direction, float deltaSpeed)
		{
			IPolyNav polyNav = player.agent.polyNav;

			Vector2 desired = direction * deltaSpeed;

			Vector2 before = transform.position;
			transform.position += (Vector3)desired;

			// If the moved point is still walkable, the move is kept.
			if (polyNav.PointIsValid(transform.position))
			{
				player.ActualSpeed = 1f;
				return;
			}

			Vector2 edgePoint = polyNav.GetCloserEdgePoint(transform.position);

			// Otherwise the move slides to the nearest edge point. It reverts if that point is
			// within sqrt(1/8) of the step length from the start (for a 0.1 step, about 0.035
			// units). It also reverts if the edge point's squared distance from the target exceeds
			// deltaSpeed times 1.5.
			if ((edgePoint - before).sqrMagnitude < desired.sqrMagnitude / 8f)
			{
				player.ActualSpeed = 0f;
				transform.position = before;
			}
			else if ((edgePoint - (Vector2)transform.position).sqrMagnitude > deltaSpeed * 1.5f)
			{
				player.ActualSpeed = 0f;
				transform.position = before;
			}
			else
			{
				transform.position = edgePoint;
				player.ActualSpeed = 1f;
			}
		}
	}
}
