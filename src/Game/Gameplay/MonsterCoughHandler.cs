/*
 * Plays a cough when MonsterController's cough condition interrupts movement. It evaluates the
 * start action, plays the sound and waits for the cough animation. Then it starts a cross-fade to
 * the path's idle animation without awaiting it, waits half a second and evaluates the end action.
 */
using UnityEngine;
using MimeDex.Extensions;
using MimeDex.EventSystem;
using MimeDex.SaveStorage;
using Cysharp.Threading.Tasks;

namespace Game.Gameplay
{
    public class MonsterCoughHandler : MonoBehaviour
	{
		[SerializeField, HavingComponents(typeof(IAnimatorWrapper))] protected GameObject animatorWrapper;
		[SerializeField] protected Utilities.AudioInfo CoughSound;
		[AnimationList, SerializeField] protected string CoughAnimation = "Monster_W_Cough";
		[AnimationList, SerializeField] protected string IdleAnimation = "Monster_W_Idle";

		[Header("Conditions")]
		[SerializeField, EventCondition(EvaluationTypes.Action)] protected string StartCondition;
		[SerializeField, EventCondition(EvaluationTypes.Action)] protected string EndCondition;

		public IAnimatorWrapper Animator { get; private set; }

		private void Awake()
		{
			Animator = animatorWrapper.GetComponent<IAnimatorWrapper>();
		}

		public async UniTask Run(MonsterController.Path path)
		{
			ConditionParser.Parse(StartCondition).Evaluate();
			CoughSound.Play();
			await Animator.CrossFadeAndWait(CoughAnimation, 0.1f).ToUniTask(this);
			StartCoroutine(Animator.CrossFadeAndWait(path.IdleAnimation, 0.1f));
			// The idle cross-fade runs alongside this delay; the delay is 500 ms of scaled game
			// time, after which EndCondition is evaluated and control returns to the path walk.
			await UniTask.Delay(500, false);
			ConditionParser.Parse(EndCondition).Evaluate();
		}
	}
}
