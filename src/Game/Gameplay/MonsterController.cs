/*
 * Moves a monster through waypoint paths picked by event conditions, in a loop that never ends
 * once the event-callable coroutine starts it. The active path is the last entry in Paths whose
 * Condition evaluates true, and it is re-read every frame. Switching paths plays the old path's
 * exit animation, then warp and flip, then the new path's enter and idle animations. Each hop to a
 * point is a speed-based tween, and every wait polls for a path change, the watch condition and
 * the cough condition. These interrupt through private exceptions: a path change abandons the
 * walk, while watch and cough run their handler and retry the same point.
 */
using DG.Tweening;
using Cysharp.Threading.Tasks;
using System.Collections;
using System.Linq;
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using DG.Tweening.Core;
using System;

namespace Game.Gameplay
{
	public class MonsterController : MonoBehaviour, IEventCallable
	{
		[Header("Animations:")]
		[SerializeField, HavingComponents(typeof(IAnimatorWrapper))] protected GameObject animatorWrapper;
		[SerializeField] protected Light monsterLight;
		[SerializeField] protected string FlipAnimation;
		[SerializeField] protected MonsterWatchHandler WatchHandler;
		[SerializeField] protected MonsterCoughHandler CoughHandler;
		[SerializeField] protected UnityEventSequence OnCough;

		[Header("Movement:")]
		[SerializeField] protected float MonsterSpeed = 1f;
		[SerializeField] protected Ease MovementEase = Ease.Linear;

		[Header("Paths:")]
		[SerializeField] protected Path[] Paths;

		[Header("Update all points values:")]
		[SerializeField] protected Vector2 Offset;
		[SerializeField, ActionButton("Apply Offset")] protected string ApplyOffset;

		public IAnimatorWrapper Animator { get; private set; }

		/// <summary>
		/// Raised when RunMonsterPattern starts and lowered when its wrapped task ends.
		/// </summary>
		private int taskCount;

		/// <summary>
		/// Entry point for the event system; it wraps the UniTask loop as a coroutine so the caller
		/// can yield on it.
		/// </summary>
		[EventCallable]
		private IEnumerator RunMonsterPattern()
		{
			taskCount++;
			var task = RunMonsterPatternTask();
			yield return StartCoroutine(task.ToCoroutine());
			taskCount--;
		}

		private void Awake()
		{
			Animator = animatorWrapper.GetComponent<IAnimatorWrapper>();
		}

		private IEnumerator Wait(float seconds)
		{
			yield return new WaitForSeconds(seconds);
		}

		/// <summary>
		/// Kept between runs, so a later RunMonsterPattern call skips the direct load and starts
		/// walking whatever path is current, with no transition.
		/// </summary>
		private bool isFirstRun = true;

		private async UniTask RunMonsterPatternTask()
		{
			var movement = GetComponent<CharacterMovementController>();
			var path = CurrentPath;
			// On the first run there is no previous path to exit, so the path is loaded directly
			// instead of running a transition. With no path yet, the first one is entered later.
			if (isFirstRun && path != null)
			{
				await ForceLoadPath(path);
				isFirstRun = false;
			}
			// Waits a frame while no Condition holds. If the first run found no path, previousPath
			// is null here, so no exit animation plays before the first path is entered.
			while (true)
			{
				var newPath = CurrentPath;
				if (newPath == null)
				{
					await UniTask.Yield();
					continue;
				}

				if (newPath != path)
				{
					await RunPathTransition(newPath, path);
				}

				path = newPath;
				// Returns after the last point or after a path change; if the same path is still
				// current, the loop walks it again from point 0.
				await RunThroughPath(movement, newPath);
			}
		}

		private async UniTask RunThroughPath(CharacterMovementController movement, Path path)
		{
			for (int i = 0; i < path.Points.Length; i++)
			{
				var point = path.Points[i];
				Tweener tween = null;
				try
				{
					// Only x and y count: the monster has arrived when it is within about 0.316
					// units of the point, e.g. an offset of (0.2, 0.2) gives 0.08 < 0.1. It then
					// waits two frames' worth of time plus WaitTime and does not move.
					if (((Vector2)(point.Position - transform.position)).sqrMagnitude < 0.1f)
					{
						await WaitPathOrSeconds(path, Time.deltaTime * 2f);
						if (point.WaitTime > 0)
						{
							await WaitPathOrSeconds(path, point.WaitTime);
						}
						continue;
					}

					// The flip animation plays only when the facing actually changes.
					Directions newDirection = ((Vector2)(point.Position - transform.position)).ToDirection2();
					if (movement.CurrentDirection != newDirection)
					{
						await AnimateMonsterFlip(movement, path, newDirection);
					}

					// Only x and y are tweened and z is kept. Because the tween is speed-based,
					// MonsterSpeed is units per second, so 3 units at speed 1 takes about 3
					// seconds.
					tween = DOTween.To(() => (Vector2)transform.position, to => transform.position = new Vector3(to.x, to.y, transform.position.z), (Vector2)point.Position, MonsterSpeed).SetSpeedBased(true).SetEase(MovementEase);
					await WaitForTweenWithEffects(path, point, tween);
					await WaitPathOrSeconds(path, point.WaitTime);
				}
				catch (ChangePathException)
				{
					// Killing the tween stops it from moving the monster further; break returns
					// control to the outer loop, which runs the transition.
					tween?.Kill();
					break;
				}
				catch (WatchException)
				{
					tween?.Kill();
					await WatchHandler.Run(path);
					// Cancels the loop's i++ so the same point is tried again, with a new tween
					// starting from wherever the monster stopped.
					i--;
				}
				catch(CoughException)
				{
					tween?.Kill();
					await CoughHandler.Run(path);
					i--;
				}

				await UniTask.Yield();
				tween = null;
			}
		}

		private async UniTask WaitForTweenWithEffects(Path path, HotSpot point, Tweener tween)
		{
			// First waits until the tween passes EffectPercent (e.g. 0.7) or dies, then fires
			// Effect once, then waits for the tween to finish. An interrupt before the threshold
			// skips the effect, and a retried point measures the percent on its new, shorter
			// tween.
			await WaitPathOrSomething(path, () => tween.IsActive() && tween.ElapsedPercentage() < point.EffectPercent);

			if (!string.IsNullOrEmpty(point.Effect))
			{
				ConditionParser.Parse(point.Effect).Evaluate();
			}

			await WaitPathOrSomething(path, () => tween.IsActive() && tween.IsPlaying());
		}

		private async UniTask AnimateMonsterFlip(CharacterMovementController movement, Path path, Directions targetDirection)
		{
			var lightIntensity = monsterLight.intensity;

			// None of the flip steps poll the path conditions, so a flip always plays to the end.
			await Animator.PlayAndWait(FlipAnimation).ToUniTask(this);

			await UniTask.Yield();
			monsterLight.intensity = 0;
			monsterLight.DOIntensity(lightIntensity, 1.5f);
			Animator.Play(path.IdleAnimation);

			movement.Flip(targetDirection);
			await UniTask.Yield();
		}

		/// <summary>
		/// Used only on the first run in place of a transition; the idle animation is not restarted
		/// if it is already playing.
		/// </summary>
		private async UniTask ForceLoadPath(Path path)
		{
			await WarpAndFlip(path);
			if (!string.IsNullOrEmpty(path.IdleAnimation) && !Animator.IsPlaying(path.IdleAnimation))
			{
				Animator.Play(path.IdleAnimation);
				await UniTask.Yield();
			}
		}

		private async UniTask WarpAndFlip(Path path)
		{
			// Warping places the monster on the first point and keeps its z; with no points,
			// nothing moves.
			if (path.Warp && path.Points.Length > 0)
			{
				var newPos = path.Points[0];
				transform.position = new Vector3(newPos.Position.x, newPos.Position.y, transform.position.z);

				if (path.Direction != Directions.Undefined)
				{
					await UniTask.Yield();
					await UniTask.Yield();
					CharacterMovementController.Flip(this, path.Direction);
					await UniTask.Yield();
				}
			}
		}

		/// <summary>
		/// Order matters: exit the old path, warp, enter, then idle. None of these steps poll
		/// conditions, so a transition cannot be interrupted.
		/// </summary>
		private async UniTask RunPathTransition(Path path, Path previousPath)
		{
			if (!string.IsNullOrEmpty(previousPath?.ExitAnimation))
			{
				await Animator.PlayAndWait(previousPath.ExitAnimation).ToUniTask(this);
			}

			await WarpAndFlip(path);

			if (!string.IsNullOrEmpty(path.EnterAnimation))
			{
				await Animator.PlayAndWait(path.EnterAnimation).ToUniTask(this);
			}

			if (!string.IsNullOrEmpty(path.IdleAnimation) && !Animator.IsPlaying(path.IdleAnimation))
			{
				Animator.Play(path.IdleAnimation);
				await UniTask.Yield();
			}
		}

		private async UniTask WaitPathOrSeconds(Path path, float waitTime)
		{
			float timer = 0f;
			// The lambda advances the captured timer on each check; with waitTime 0 the first
			// check already fails, so no polling happens, while 1 second at 60 fps gives about 60
			// polls.
			await WaitPathOrSomething(path, () => (timer += Time.deltaTime) <= waitTime);
		}

		private async UniTask WaitPathOrSomething(Path path, Func<bool> action)
		{
			// The condition is checked before each frame; if it is false at once, the method
			// returns without any checks. While waiting, a path change takes priority over watch,
			// and watch over cough; each throw unwinds to the catch blocks in RunThroughPath.
			while (action())
			{
				if(path != CurrentPath)
				{
					throw new ChangePathException();
				}

				if (ConditionParser.ParseExpression(path.WatchCondition))
				{
					throw new WatchException();
				}

				if (ConditionParser.ParseExpression(path.CoughCondition))
				{
					throw new CoughException();
				}

				await UniTask.Yield();
			}
		}

		/// <summary>
		/// Later entries in Paths override earlier ones; the result is null when no Condition
		/// holds, and every Condition is parsed on each read.
		/// </summary>
		private Path CurrentPath => Paths.LastOrDefault(e => ConditionParser.ParseExpression(e.Condition));

		/// <summary>
		/// These exceptions carry no data and serve only to signal interrupts up from the polling
		/// loop.
		/// </summary>
		private class ChangePathException : Exception { }
		private class WatchException : Exception { }
		private class CoughException : Exception { }

		/// <summary>
		/// Position is the tween target, WaitTime the pause in seconds after arriving, and Effect
		/// an action fired once the tween reaches EffectPercent of its progress.
		/// </summary>
		[System.Serializable]
		public class HotSpot
		{
			[DraggablePoint(DraggablePoint.Refs.A)] public Vector3 Position;
			[EventCondition(EvaluationTypes.Action)] public string Effect;
			[Range(0f, 1f)] public float EffectPercent = 0.7f;
			public float Time = 1f;
			public float WaitTime = 1f;
		}

		/// <summary>
		/// Condition picks the path, and while the path is active CoughCondition and WatchCondition
		/// interrupt its waits; the animation names drive transitions and the idle state.
		/// </summary>
		[System.Serializable]
		public class Path
		{
			public string Name;
			public bool Warp;
			public string EnterAnimation;
			public string IdleAnimation = "Monster_W_Idle";
			public string ExitAnimation;
			public Directions Direction;
			[EventCondition(EvaluationTypes.CustomEvaluation)] public string Condition;
			[EventCondition(EvaluationTypes.CustomEvaluation)] public string CoughCondition;
			[EventCondition(EvaluationTypes.CustomEvaluation)] public string WatchCondition;
			public HotSpot[] Points;
		}
	}
}
