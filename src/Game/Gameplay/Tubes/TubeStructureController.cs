/*
 * Moves this structure and its Left and Right ends to whichever Positions entry has a condition
 * that currently holds. Start snaps to the entry, so it needs one to match. Whenever the selection
 * changes, Update starts MoveBars, which kills the running tweens and eases all three to the new
 * entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
namespace Game.Gameplay.Tubes
{
	public class TubeStructureController : MonoBehaviour
	{
		[System.Serializable]
		public class ConditionalPosition
		{
			[DraggablePoint(DraggablePoint.Refs.D)]
			public Vector3 Position;
			[DraggablePoint(DraggablePoint.Refs.C)]
			public Vector3 Left;
			[DraggablePoint(DraggablePoint.Refs.C)]
			public Vector3 Right;
			[EventCondition]
			public string Condition = "1";
			public float Time = 1f;
			[ActionButton("Apply coordinates")]
			public string ApplyCoordinates;
			[ActionButton("Copy Current coordinates")]
			public string CopyCurrentCoordinates;
		}
		[SerializeField]
		protected Transform Left;
		[SerializeField]
		protected Transform Right;
		[SerializeField]
		protected ConditionalPosition[] Positions;

		private List<Tweener> tweeners = new List<Tweener>(2);
		public ConditionalPosition CurrentPosition
		{
			get {
				// The last entry whose condition holds wins. If none matches, this returns null.
				return Positions.LastOrDefault(p => ConditionParser.ParseExpression(p.Condition));
			}
		}

		private ConditionalPosition previousPosition;

		private void Start()
		{
			previousPosition = CurrentPosition;
			transform.localPosition = previousPosition.Position;
			Left.localPosition = previousPosition.Left;
			Right.localPosition = previousPosition.Right;
		}

		private void Update()
		{
			if (!ReferenceEquals(previousPosition, CurrentPosition)) {
				StartCoroutine(MoveBars());
			}
		}

		private IEnumerator MoveBars()
		{
			// This is set before the first yield, so the next Update already sees the new entry
			// and does not start the coroutine again.
			previousPosition = CurrentPosition;
			// Killing the old tweens lets the new ones start from wherever the parts stopped.
			tweeners.ForEach(t => t.Kill());
			tweeners.Clear();
			var pos = transform.DOLocalMove(previousPosition.Position, previousPosition.Time).SetEase(Ease.InOutQuad);
			var left = Left.DOLocalMove(previousPosition.Left, previousPosition.Time).SetEase(Ease.InOutQuad);
			var right = Right.DOLocalMove(previousPosition.Right, previousPosition.Time).SetEase(Ease.InOutQuad);
			tweeners.Add(pos);
			tweeners.Add(left);
			tweeners.Add(right);
			// All three tweens share one duration, so waiting for them one after another ends at
			// about the same time as the longest one.
			if (pos.IsActive()) {
				yield return pos.WaitForCompletion();
			}
			if (left.IsActive()) {
				yield return left.WaitForCompletion();
			}
			if (right.IsActive()) {
				yield return right.WaitForCompletion();
			}
		}
	}
}
