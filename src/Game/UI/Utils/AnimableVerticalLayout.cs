/*
 * Vertical layout group that computes child positions and sizes the way Unity's layout does but
 * never keeps them. Each child gets its would-be anchored position and size through SendMessage,
 * so children move only if a component on them handles OnLayoutChangeX, OnLayoutChangeY or
 * OnLayoutChangeSize. Unity calls the Calculate methods first, then the Set methods, which use the
 * totals those calculations stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Utils
{
	public class AnimableVerticalLayout : HorizontalOrVerticalLayoutGroup
	{

		protected AnimableVerticalLayout() { }

		public override void CalculateLayoutInputHorizontal()
		{
			// The base call gathers rectChildren before CalcAlongAxis reads them.
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, true);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, true);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxisFake(0, true);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxisFake(1, true);
		}

		/// <summary>
		/// Because == binds tighter than ^, the test reads isVertical ^ (axis == 1). With
		/// isVertical true, axis 0 is the cross axis, where each child is placed on its own. Axis 1
		/// is the stacking axis, where children follow one another.
		/// </summary>
		protected void SetChildrenAlongAxisFake(int axis, bool isVertical)
		{
			var rect = rectTransform.rect;
			float size = rect.size[axis];
			var controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			var childForceExpandSize = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
			float alignmentOnAxis = GetAlignmentOnAxis(axis);

			if (isVertical ^ axis == 1)
			{
				// Normal axis
				var innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);

				for (int i = 0; i < rectChildren.Count; i++)
				{
					RectTransform child = rectChildren[i];

					float min, preferred, flexible;
					GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);

					// Example: innerSize 80, min 20, preferred 50, no flexible gives 50. The same
					// child with flexible > 0 gets the full 80.
					float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0 ? size : preferred);
					float startOffset = GetStartOffset(axis, requiredSpace);
					if (controlSize)
					{
						SetChildAlongAxisFake(child, axis, startOffset, requiredSpace);
					}
					else
					{
						float offsetInCell = (requiredSpace - child.sizeDelta[axis]) * alignmentOnAxis;
						SetChildAlongAxisFake(child, axis, startOffset + offsetInCell);
					}
				}
				return;
			}

			// Inverse axis
			float pos = axis == 0 ? padding.left : padding.top;
			// Used only when nothing can stretch and content is smaller than the rect. It shifts
			// the starting point so the whole stack follows the child alignment.
			if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size)
				pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));

			float minMaxLerp = 0;
			// Example: total min 100, total preferred 200, size 150 gives 0.5, so each child sits
			// halfway between its min and preferred. Skipped when the totals are equal, avoiding a
			// division by zero.
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
				minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));

			float sizeDelta = 0;
			// Space above the preferred total, per unit of flexibility. Example: size 300,
			// preferred 200, flexible 2 gives 50, so a child with flexible 1 grows by 50.
			if (size > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0)
				sizeDelta = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);

			for (int i = 0; i < rectChildren.Count; i++)
			{
				RectTransform child = rectChildren[i];

				float min, preferred, flexible;
				GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);

				float childSize = Mathf.Lerp(min, preferred, minMaxLerp);
				childSize += flexible * sizeDelta;

				if (controlSize)
				{
					SetChildAlongAxisFake(child, axis, pos, childSize);
				}
				else
				{
					float offsetInCell = (childSize - child.sizeDelta[axis]) * alignmentOnAxis;
					SetChildAlongAxisFake(child, axis, pos + offsetInCell);
				}
				pos += childSize + spacing;
			}
		}

		/// <summary>
		/// When size is not controlled, the child's current sizeDelta serves as both min and
		/// preferred, with no flexibility. Force expand raises flexible to at least 1, so such a
		/// child takes a share of spare space.
		/// </summary>
		void GetChildSizes(RectTransform child, int axis, bool controlSize, bool childForceExpand,
				   out float min, out float preferred, out float flexible)
		{
			if (!controlSize)
			{
				min = child.sizeDelta[axis];
				preferred = min;
				flexible = 0;
			}
			else
			{
				min = LayoutUtility.GetMinSize(child, axis);
				preferred = LayoutUtility.GetPreferredSize(child, axis);
				flexible = LayoutUtility.GetFlexibleSize(child, axis);
			}

			if (childForceExpand)
				flexible = Mathf.Max(flexible, 1);
		}

		/// <summary>
		/// Lets SetInsetAndSizeFromParentEdge work out the resulting anchoredPosition, then puts
		/// the old one back so the child does not move. DontRequireReceiver keeps children without
		/// a handler from raising an error.
		/// </summary>
		private void SetChildAlongAxisFake(RectTransform child, int axis, float pos)
		{
			var oldValue = child.anchoredPosition;
			child.SetInsetAndSizeFromParentEdge(axis == 1 ? RectTransform.Edge.Top : RectTransform.Edge.Left, pos, child.sizeDelta[axis]);
			var newValue = child.anchoredPosition;
			child.anchoredPosition = oldValue;

			if (axis == 0)
				child.SendMessage("OnLayoutChangeX", newValue.x, SendMessageOptions.DontRequireReceiver);
			else
				child.SendMessage("OnLayoutChangeY", newValue.y, SendMessageOptions.DontRequireReceiver);
		}

		private void SetChildAlongAxisFake(RectTransform child, int axis, float pos, float childSize)
		{
			// Saves both values so sizeDelta and anchoredPosition can be restored after the trial
			// call. The computed size goes out as a Vector2.
			var oldSize = child.sizeDelta;
			var oldPosition = child.anchoredPosition;
			child.SetInsetAndSizeFromParentEdge(axis == 1 ? RectTransform.Edge.Top : RectTransform.Edge.Left, pos, childSize);
			var newValue = child.anchoredPosition;
			var newSize = child.sizeDelta;
			child.sizeDelta = oldSize;
			child.anchoredPosition = oldPosition;

			if (axis == 0)
				child.SendMessage("OnLayoutChangeX", newValue.x, SendMessageOptions.DontRequireReceiver);
			else
				child.SendMessage("OnLayoutChangeY", newValue.y, SendMessageOptions.DontRequireReceiver);

			child.SendMessage("OnLayoutChangeSize", newSize, SendMessageOptions.DontRequireReceiver);
		}
	}
}
