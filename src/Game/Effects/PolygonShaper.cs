/*
 * Keeps inspector settings beside a PolygonCollider2D: a Polygons shape, a point count, a radius,
 * and a string field with an ActionButton labelled Update.
 */
using MimeDex.Extensions;
using UnityEngine;
namespace Game.Effects
{
	[RequireComponent(typeof(PolygonCollider2D))]
	public class PolygonShaper : MonoBehaviour
	{
		[SerializeField]
		protected Polygons shape;
		[SerializeField]
		protected int numberOfPoints;
		[SerializeField]
		protected float radius;
		[ActionButton("Update")]
		[SerializeField]
		protected string UpdateShape;
	}
}
