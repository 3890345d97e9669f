/*
 * Runs one carillon minigame session as a coroutine. It sets up the CarillonService from the
 * "carillon" parameter, spawns gear, joint and goal objects from the service's grid, and plays
 * animator states around play. The final service status picks the closing animation, and the
 * service is then cleared and released from StateManager.
 */
namespace Game.Songs.Mother.Minigame
{
	using System.Collections;
	using System.Collections.Generic;
	using MimeDex.EventSystem;
	using MimeDex.Extensions;
	using Game.Gameplay;
	using Game.UI;
	using Game.Utilities;
	using Game.Utilities.StateX;
	using UniRx;
	using UnityEngine;
	using UnityEngine.Events;

	public class CarillonMinigameController : MonoBehaviour, IAddressableCallable
	{
		[Header("References"), SerializeField, HavingComponents(typeof(IPlayableAnimator))]
		protected GameObject Animator;

		[SerializeField] protected GameObject UsableJointGrid;
		[SerializeField] protected GameObject Grid;
		[SerializeField] protected GameObject GridGearPrefab;
		[SerializeField] protected SpriteRenderer Outcome;

		[SerializeField, HavingComponents(typeof(IPlayableAnimator))]
		protected GameObject TutorialAnimator;

		[Header("Goals"), SerializeField] protected Transform GoalsParent;
		[SerializeField] protected GameObject Lucy;
		[SerializeField] protected GameObject Monster;
		[SerializeField] protected GameObject Goal;

		[Header("Events"), SerializeField] protected UnityEvent onStart;
		[SerializeField] protected UnityEvent onVictory;

		[Header("Sizes"), SerializeField] protected float CellSize = 1f;
		[SerializeField] protected float GoalOffset = 1f;

		/// <summary>
		/// Obtained from StateManager when the component is constructed and freed at the end of
		/// Execute, so it must last the whole session.
		/// </summary>
		private readonly CarillonService service = StateManager.Put<CarillonService>();

		/// <summary>
		/// Requires parameters holding a Carillon under "carillon". Init runs before SetupGame
		/// because setup reads the service's grid.
		/// </summary>
		public IEnumerator Execute(IDictionary<string, Object> parameters = null) {
			var carillon = parameters["carillon"] as Carillon;
			this.service.Init(carillon, this.CellSize);
			this.onStart.Invoke();
			this.SetupGame();
			yield return this.StartCoroutine(this.Animator.GetComponent<IPlayableAnimator>().PlayAndWait("intro"));
			GlobalBehaviour<CursorHelper>.Instance.Reset();
			// The tutorial runs only when a TutorialAsset is supplied and new game plus is off;
			// interaction is enabled after it.
			if (parameters.ContainsKey("tutorial") && parameters["tutorial"] is TutorialAsset && !EndingSaveUtils.IsNewGamePlus) {
				yield return this.StartCoroutine(this.RunTutorial(parameters["tutorial"] as TutorialAsset));
			}
			Global<BDDRunner>.Instance.IsInteractible = true;
			yield return this.StartCoroutine(this.Animator.GetComponent<IPlayableAnimator>().PlayAndWait("ready"));
			this.service.Status.Value = Statuses.Playing;
			// Polls once per frame until anything moves the status away from Playing, such as Skip
			// or Exit.
			while (this.service.Status.Value == Statuses.Playing) {
				yield return 0;
			}
			GlobalBehaviour<CursorHelper>.Instance.Hide();
			Global<BDDRunner>.Instance.IsInteractible = false;
			// Skip counts as a win: like Completed it fires onVictory and the success action, but
			// it plays "exit" instead of "outro".
			if (this.service.Status.Value == Statuses.Completed) {
				this.onVictory.Invoke();
				if (carillon.SuccessAction.IsPresent()) {
					ConditionParser.Parse(carillon.SuccessAction, false).Evaluate();
				}
				yield return this.StartCoroutine(this.Animator.GetComponent<IPlayableAnimator>().PlayAndWait("outro"));
			} else if (this.service.Status.Value == Statuses.Exit) {
				yield return this.StartCoroutine(this.Animator.GetComponent<IPlayableAnimator>().PlayAndWait("exit"));
			} else if (this.service.Status.Value == Statuses.Skip) {
				this.onVictory.Invoke();
				if (carillon.SuccessAction.IsPresent()) {
					ConditionParser.Parse(carillon.SuccessAction, false).Evaluate();
				}
				yield return this.StartCoroutine(this.Animator.GetComponent<IPlayableAnimator>().PlayAndWait("exit"));
			}
			this.service.Clear();
			StateManager.Free<CarillonService>();
		}

		/// <summary>
		/// Inactive steps are skipped. Each active step's payload names the tutorial animation
		/// shown while its coroutine runs, and "Stop" plays after the last step.
		/// </summary>
		private IEnumerator RunTutorial(TutorialAsset tutorial) {
			service.Status.Value = Statuses.Tutorial;
			foreach (var step in tutorial.Steps) {
				if (!step.IsActive)
					continue;
				TutorialAnimator.GetComponent<IPlayableAnimator>().Play(step.Payload);
				yield return StartCoroutine(step.Run());
			}
			TutorialAnimator.GetComponent<IPlayableAnimator>().Play("Stop");
		}

		public void Skip() { this.service.Status.Value = Statuses.Skip; }

		public void Exit() { this.service.Status.Value = Statuses.Exit; }

		private void SetupGame() {
			this.SetupGrid();
			this.SetupJoints();
			this.SetupGoals();
			this.service.Update();
		}

		private void SetupGrid() {
			for (var y = 0; y < this.service.Grid.Height; y++) {
				for (var x = 0; x < this.service.Grid.Width; x++) {
					// Items is flattened row by row, so with Width 5 the cell (2, 1) is index 7.
					// Null cells get no object.
					var gear = this.service.Grid.Items[x + this.service.Grid.Width * y];
					if (gear == null) continue;
					var newItem = Instantiate(this.GridGearPrefab, this.Grid.transform);
					newItem.GetComponent<GridGearController>().SetGear(gear);
				}
			}
		}

		private void SetupJoints() {
			foreach (var joint in this.service.Grid.Joints) {
				var newJoint = Instantiate(joint.Prefab, UsableJointGrid.transform);
				newJoint.GetComponent<IJointGearController>().SetJointGear(joint);
			}
		}

		private void SetupGoals() {
			// Lucy reuses the scene object, while each monster and goal gets a new instance under
			// GoalsParent; every one receives a Goal through a Setup message.
			this.Lucy.SendMessage("Setup", new Goal(this.service.Grid.Lucy, GoalTypes.Start, this.GoalOffset));
			foreach (var monster in this.service.Grid.Monsters) {
				var newMonster = Instantiate(this.Monster, this.GoalsParent);
				newMonster.SendMessage("Setup", new Goal(monster, GoalTypes.Monster, this.GoalOffset));
			}

			foreach (var goal in this.service.Grid.Goals) {
				var newGoal = Instantiate(this.Goal, this.GoalsParent);
				newGoal.SendMessage("Setup", new Goal(goal, GoalTypes.Goal, this.GoalOffset));
			}
		}
	}
}
