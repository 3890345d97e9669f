/*
 * Moves this object along a list of points, taking the spot from the float value, which is meant
 * to be animated. The integer part picks a segment and the fraction is the blend inside it. The
 * chosen type sets where the result is written. ExecuteAlways makes this run in the editor as
 * well.
 */
using UnityEngine;

namespace Game.UI.Utils
{
	[ExecuteAlways]
	public class AnimationVectorPathFixer : MonoBehaviour
	{

		[SerializeField]
		protected PathType type;
		[SerializeField]
		protected Vector3[] points;

		[SerializeField]
		protected float value;

		private RectTransform rectTransform;

		private void Start()
		{
			rectTransform = GetComponent<RectTransform>();
		}

		private void Update()
		{
			int index = (int)value;
			if (points.Length == 0 || index < 0)
				return;
			// Example: value 2.25 blends 25% of the way from points[2] to points[3]. (int)
			// truncates toward zero, so a value between -1 and 0 gives index 0 with a negative
			// fraction, and Lerp clamps that to the source point.
			float remains = value - index;
			Vector3 source = points[index.DivMod(points.Length)];
			Vector3 target = points[(index + 1).DivMod(points.Length)];
			switch (type)
			{
				case PathType.Position:
					transform.localPosition = Vector3.Lerp(source, target, remains);
					break;
				// Needs a RectTransform on this object, fetched once in Start.
				case PathType.AnchoredPosition:
					rectTransform.anchoredPosition = Vector3.Lerp(source, target, remains);
					break;
				case PathType.Scale:
					transform.localScale = Vector3.Lerp(source, target, remains);
					break;
			}
		}
	}
}
