/*
 * Places, turns and stretches this object between the Left and Right transforms every frame, in
 * the editor too. It copies the position and rotation onto Graphics and shows the angle in the
 * read-only Angle field.
 */
using UnityEngine;
namespace Game.Gameplay.Tubes
{
	[ExecuteAlways]
	public class Tube : MonoBehaviour
	{
		[SerializeField]
		protected Transform Left;
		[SerializeField]
		protected Transform Right;
		[SerializeField]
		protected Transform Graphics;
		[SerializeField]
		protected float Width = 1f;
		[SerializeField]
		protected Vector3 Scale = new Vector3(1f, 1f, 1f);
		[SerializeField]
		[Readonly]
		protected float Angle = 1f;

		private void Update()
		{
			if (!Left) {
				return;
			}
			if (!Right) {
				return;
			}
			transform.localPosition = (Right.localPosition + Left.localPosition) * 0.5f;
			Graphics.transform.localPosition = transform.localPosition;
			var euler = transform.localEulerAngles;
			// For example, with Left at (0,0) and Right at (2,2), the tube sits at (1,1) at 45°.
			// Its x scale is 2.83 × Width × Scale.x.
			euler.z = Mathf.Atan2(Right.localPosition.y - Left.localPosition.y, Right.localPosition.x - Left.localPosition.x) * Mathf.Rad2Deg;
			Angle = euler.z;
			transform.localEulerAngles = euler;
			Graphics.localEulerAngles = euler;
			transform.localScale = new Vector3(Vector3.Distance(Right.localPosition, Left.localPosition) * Width * Scale.x, Scale.y, Scale.z);
		}
	}
}
