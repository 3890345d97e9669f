/*
 * Counts particle collisions against this object and turns the success variable on once the jar
 * has been filled. CountCollisions runs once a second while the jar is enabled. It judges the hits
 * counted since its last call and then resets the count. Hits count only while the precondition
 * holds.
 */
using System.Collections.Generic;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
namespace Game.Gameplay.Tubes
{
	public class Jar : MonoBehaviour
	{
		[SerializeField]
		protected int NumberOfCollisions = 200;
		[SerializeField]
		protected int SecondsForCompletion = 2;
		[SerializeField]
		[EventCondition]
		protected string Precondition = "1";
		[SerializeField]
		protected float OffAfterNoCollisionSeconds = -1f;
		[SerializeField]
		[EventCondition]
		protected string SuccessCondition;
		[SerializeField]
		protected bool OffOnDisabled = false;

		private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
		private int collisionCounter = 0;
		private int secondsCounter = 0;
		private bool completed;
		private ConditionParser.Expression parsedPrecondition;

		private bool IsRunning {
			get {
				if (parsedPrecondition == null) {
					// The precondition is parsed once and cached, so later changes to the
					// Precondition string are not seen. A null string is treated as "1".
					parsedPrecondition = ConditionParser.Parse(Precondition == null ? "1" : Precondition);
				}
				return parsedPrecondition.Evaluate() > 0;
			}
		}

		private void OnEnable() {
			// The filled state starts from the success condition's current value, and counting
			// begins at once and repeats every second.
			completed = ConditionParser.Parse(SuccessCondition).Evaluate() > 0;
			InvokeRepeating("CountCollisions", 0f, 1f);
		}

		private void OnDisable() {
			CancelInvoke("CountCollisions");
			// When OffOnDisabled is set, disabling the jar evaluates "<SuccessCondition>=0" and
			// clears the filled state.
			if (OffOnDisabled) {
				ConditionParser.Parse("{0}={1}".FormatWith(SuccessCondition, 0)).Evaluate();
				Debug.LogWarning("Enigma Reset!");
				completed = false;
			}
		}

		private void CountCollisions()
		{
			if (collisionCounter > 0) {
				Debug.LogFormat(this, "Collisions {0} > {1}", collisionCounter, NumberOfCollisions);
			}
			if (completed) {
				// Once filled, the jar empties again after OffAfterNoCollisionSeconds seconds in a
				// row with no hits. A value of zero or less turns this off.
				if (OffAfterNoCollisionSeconds > 0f) {
					if (collisionCounter == 0) {
						secondsCounter++;
						if (secondsCounter >= OffAfterNoCollisionSeconds) {
							ConditionParser.Parse("{0}={1}".FormatWith(SuccessCondition, 0)).Evaluate();
							completed = false;
							Debug.LogWarning("Giara Vuota di nuovo!", this);
						}
					} else {
						secondsCounter = 0;
					}
				}
			} else if (collisionCounter > NumberOfCollisions) {
				// This needs more than SecondsForCompletion busy seconds in a row. For example,
				// with 2 it needs three calls in a row over NumberOfCollisions, and a quiet second
				// starts the run over.
				secondsCounter++;
				if (secondsCounter > SecondsForCompletion) {
					ConditionParser.Parse("{0}={1}".FormatWith(SuccessCondition, 1)).Evaluate();
					Debug.LogWarning("Giara riempita!");
					completed = true;
					// This only happens if the game state is Running. The state is then moved to
					// Paused and straight back to Running.
					if (Global<GameStateHandler>.Instance.State == GAMESTATES.Running)
					{
						Global<GameStateHandler>.Instance.State = GAMESTATES.Paused;
						Global<GameStateHandler>.Instance.State = GAMESTATES.Running;
					}
				}
			} else {
				secondsCounter = 0;
			}
			collisionCounter = 0;
		}

		private void OnParticleCollision(GameObject collision)
		{
			if (!enabled || !IsRunning) {
				return;
			}
			// Adds the number of collision events that the colliding particle system reports
			// against this object.
			collisionCounter += ParticlePhysicsExtensions.GetCollisionEvents(collision.GetComponent<ParticleSystem>(), gameObject, collisionEvents);
		}
	}
}
