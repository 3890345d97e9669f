/*
 * Switches the player to running when a movement starts within 0.3 s of the previous movement
 * start. Running switches off when a movement ends outside idling, or when the game state changes
 * while idling. PlayerJoypadMovement can also call SetRunning directly. The flag is mirrored to
 * the controller's IsRunning.
 */
using UnityEngine;

using MimeDex.Extensions;
using MimeDex.EventSystem;
using Spine.Unity;
using Game.UI;

namespace Game.Player
{
    [RequireComponent(typeof(CharacterMovementController))]
    public class PlayerRunning : MonoBehaviour
    {
        private CharacterMovementController controller;
        private float lastMovementTime;
        private bool running;

        private void Start()
        {
            controller = GetComponent<CharacterMovementController>();
        }

        private void OnEnable()
        {
            GameStateHandler.StateChanged += StateChanged;
            PlayerController.OnMoveStart += PlayerController_OnMoveStart;
            PlayerController.OnMoveEnd += PlayerController_OnMoveEnd;
        }

        private void OnDisable()
        {
            PlayerController.OnMoveStart -= PlayerController_OnMoveStart;
            PlayerController.OnMoveEnd -= PlayerController_OnMoveEnd;
            GameStateHandler.StateChanged -= StateChanged;
        }

        private void StateChanged(GAMESTATES value, GAMESTATES oldValue)
        {
            if (running && GameStateHandler.IsIdling)
				SetRunning(false);
        }

        private void PlayerController_OnMoveStart()
        {
            if (Time.time - lastMovementTime < 0.3f && !running)
                SetRunning(true);

            // The time is recorded on every start. Starts at 10.0 s and 10.2 s turn running on at
            // the second one.
            lastMovementTime = Time.time;
        }

        private void PlayerController_OnMoveEnd()
        {
            if (running && !GameStateHandler.IsIdling)
                SetRunning(false);
        }

        internal void SetRunning(bool value)
        {
            // OnEnable can run before Start assigns controller; until then, calls leave running
            // unchanged.
            if (controller == null)
                return;

            controller.IsRunning = value;
            running = value;
        }
    }
}
