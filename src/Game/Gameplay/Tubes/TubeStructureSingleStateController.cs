/*
 * Moves this structure's x and y separately, each driven by its own list of condition-selected
 * entries. It can also move an optional Left/Right end pair. Each axis has its own coroutine and
 * tweener, so an X change does not stop a Y move in progress. Only the x of CoordX entries and
 * only the y of CoordY entries are used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MimeDex.EventSystem;
using UnityEngine;
namespace Game.Gameplay.Tubes
{
	public class TubeStructureSingleStateController : MonoBehaviour
	{
		[System.Serializable]
		public class ConditionalPositionX
		{
			[DraggablePoint(DraggablePoint.Refs.D)]
			public Vector2 Position;
			[EventCondition]
			public string Condition = "1";
			public float Time = 1f;
		}
		[System.Serializable]
		public class ConditionalPositionY
		{
			[DraggablePoint(DraggablePoint.Refs.D)]
			public Vector2 Position;
			[EventCondition]
			public string Condition = "1";
			public float Time = 1f;
		}
		[System.Serializable]
		public class ConditionalLeftRight
		{
			[DraggablePoint(DraggablePoint.Refs.C)]
			public Vector3 Left;
			[DraggablePoint(DraggablePoint.Refs.C)]
			public Vector3 Right;
			[EventCondition]
			public string Condition = "1";
			public float Time = 1f;
		}
		[SerializeField]
		protected Transform Left;
		[SerializeField]
		protected Transform Right;
		[SerializeField]
		protected ConditionalPositionX[] CoordX;
		[SerializeField]
		protected ConditionalPositionY[] CoordY;
		[SerializeField]
		protected ConditionalLeftRight[] LeftRight;

		private List<Tweener> tweeners = new List<Tweener>(2);
		private Tweener tweenerX;
		private Tweener tweenerY;
		public ConditionalPositionX CurrentPositionX
		{
			get {
				// All three selectors return the last entry whose condition holds, or null when
				// none does.
				return CoordX.LastOrDefault(p => ConditionParser.ParseExpression(p.Condition));
			}
		}
		public ConditionalPositionY CurrentPositionY
		{
			get {
				return CoordY.LastOrDefault(p => ConditionParser.ParseExpression(p.Condition));
			}
		}
		public ConditionalLeftRight CurrentLR
		{
			get {
				return LeftRight.LastOrDefault(p => ConditionParser.ParseExpression(p.Condition));
			}
		}

		private ConditionalPositionX previousX;
		private ConditionalPositionY previousY;
		private ConditionalLeftRight previousLR;

		private void Start()
		{
			previousX = CurrentPositionX;
			previousY = CurrentPositionY;
			if ((previousX != null) && (previousY != null)) {
				// The two chosen coordinates are combined and the current z is kept. If either
				// axis has no match, the position is left as it is.
				transform.localPosition = new Vector3(previousX.Position.x, previousY.Position.y, transform.localPosition.z);
			}
			// The end pair is optional; with either end unassigned it is never read or moved, and
			// with no matching entry the ends keep their places.
			if ((Left != null) && (Right != null)) {
				previousLR = CurrentLR;
				if (previousLR != null) {
					Left.localPosition = previousLR.Left;
					Right.localPosition = previousLR.Right;
				}
			}
		}

		private void Update()
		{
			// Each check compares by reference, so it fires only when a different entry is
			// selected. It then starts only that axis's coroutine.
			if (!ReferenceEquals(previousX, CurrentPositionX)) {
				StartCoroutine(MoveX());
			}
			if (!ReferenceEquals(previousY, CurrentPositionY)) {
				StartCoroutine(MoveY());
			}
			if ((Left != null) && (Right != null) && !ReferenceEquals(previousLR, CurrentLR)) {
				StartCoroutine(MoveBars());
			}
		}

		private IEnumerator MoveX()
		{
			// The running X tween is killed before the new one starts, so the move picks up from
			// wherever it stopped.
			tweenerX?.Kill();
			previousX = CurrentPositionX;
			// When no X condition holds any longer the structure stays where it stopped.
			if (previousX == null) yield break;
			tweenerX = transform.DOLocalMoveX(previousX.Position.x, previousX.Time).SetEase(Ease.InOutQuad);
			yield return tweenerX.WaitForCompletion();
		}

		private IEnumerator MoveY()
		{
			tweenerY?.Kill();
			previousY = CurrentPositionY;
			if (previousY == null) yield break;
			tweenerY = transform.DOLocalMoveY(previousY.Position.y, previousY.Time).SetEase(Ease.InOutQuad);
			yield return tweenerY.WaitForCompletion();
		}

		private IEnumerator MoveBars()
		{
			previousLR = CurrentLR;
			// The old end tweens are killed even when no entry matches any more, so the ends stop
			// where they are.
			tweeners.ForEach(e => e.Kill());
			tweeners.Clear();
			if (previousLR == null) yield break;
			var left = Left.DOLocalMove(previousLR.Left, previousLR.Time).SetEase(Ease.InOutQuad);
			var right = Right.DOLocalMove(previousLR.Right, previousLR.Time).SetEase(Ease.InOutQuad);
			tweeners.Add(left);
			tweeners.Add(right);
			// The two end tweens share the same duration, so waiting for them in turn finishes at
			// about the same time as either one.
			if (left.IsActive()) {
				yield return left.WaitForCompletion();
			}
			if (right.IsActive()) {
				yield return right.WaitForCompletion();
			}
		}
	}
}
