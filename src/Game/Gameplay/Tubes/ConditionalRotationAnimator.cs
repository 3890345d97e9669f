/*
 * Rotates this transform to whichever Angles entry has a condition that currently holds. Start
 * snaps to it without animation. When the selected entry changes, Update starts RotateGroup, which
 * kills the running tween and eases to the new rotation over that entry's Time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MimeDex.Extensions;
using MimeDex.EventSystem;
using UnityEngine;
namespace Game.Gameplay.Tubes
{
	public class ConditionalRotationAnimator : MonoBehaviour
	{
		[System.Serializable]
		public class ConditionalAngles
		{
			[DraggablePoint(DraggablePoint.Refs.A)]
			public Vector3 Rotation;
			[EventCondition]
			public string Condition = "1";
			public float Time = 1f;
		}
		[SerializeField]
		protected ConditionalAngles[] Angles;

		private List<Tweener> tweeners = new List<Tweener>(1);

		private ConditionalAngles previousAngles;

		public ConditionalAngles CurrentAngles
		{
			get
			{
				// The last entry whose condition holds wins, so later entries override earlier
				// ones. If none holds, this returns null.
				return Angles.LastOrDefault(p => ConditionParser.ParseExpression(p.Condition));
			}
		}

		private void Start()
		{
			previousAngles = CurrentAngles;
			transform.eulerAngles = previousAngles.Rotation;
		}

		private void Update()
		{
			if (!ReferenceEquals(previousAngles, CurrentAngles)) {
				StartCoroutine(RotateGroup());
			}
		}

		private IEnumerator RotateGroup()
		{
			// StartCoroutine runs the coroutine up to its first yield right away, so
			// previousAngles is already updated before Update's next comparison. This stops the
			// coroutine from being started again every frame.
			previousAngles = CurrentAngles;
			tweeners.ForEach(t => t.Kill());
			tweeners.Clear();
			tweeners.Add(transform.DORotate(previousAngles.Rotation, previousAngles.Time).SetEase(Ease.InOutQuad));
			foreach (var t in tweeners) {
				if (t.IsActive()) {
					yield return t.WaitForCompletion();
				}
			}
		}
	}
}
