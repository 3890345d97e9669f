/*
 * Draws a PolygonCollider2D's outline with the LineRenderer on the same object. It runs in the
 * editor as well as in play mode, so the line follows the collider's points each frame.
 */
using UnityEngine;
namespace Game.Effects
{
	[ExecuteAlways]
	[RequireComponent(typeof(PolygonCollider2D))]
	[RequireComponent(typeof(LineRenderer))]
	public class PolygonLine : MonoBehaviour
	{
		private LineRenderer lineRenderer;
		private PolygonCollider2D polygonCollider2D;

		private void OnEnable()
		{
			lineRenderer = GetComponent<LineRenderer>();
			polygonCollider2D = GetComponent<PolygonCollider2D>();
		}

		private void Update()
		{
			var points = polygonCollider2D.points;
			// The line uses one more position than there are points, so it closes the loop. For
			// example, 4 points give 5 positions, and the last one repeats the first point.
			if (points.Length != lineRenderer.positionCount - 1) {
				lineRenderer.positionCount = points.Length + 1;
				lineRenderer.SetPositions(new Vector3[points.Length + 1]);
			}
			for (int i = 0; i < points.Length; i++) {
				lineRenderer.SetPosition(i, points[i]);
			}
			lineRenderer.SetPosition(points.Length, points[0]);
		}
	}
}
