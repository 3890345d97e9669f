/*
 * Image that slants its mesh after the base mesh is built. Each vertex moves sideways in
 * proportion to its height in the rect and up in proportion to its position across it. Changing a
 * skew property marks the graphic dirty so the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Utils
{
	public class SkewedImage : Image
	{

		private float skewX;
		public float SkewX
		{
			get
			{
				return skewX;
			}
			set
			{
				// The equality check skips the rebuild when the value is unchanged.
				if (skewX != value)
				{
					skewX = value;
					SetAllDirty();
				}
			}
		}

		private float skewY;
		public float SkewY
		{
			get
			{
				return skewY;
			}
			set
			{
				if (skewY != value)
				{
					skewY = value;
					SetAllDirty();
				}
			}
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			base.OnPopulateMesh(vh);

			float height = rectTransform.rect.height;
			float width = rectTransform.rect.width;

			// Example: height 100 and SkewX 45° gives 100 * tan 45° = 100, so the top edge moves
			// 100 units right and the bottom edge stays.
			float degreeToDisX = height * Mathf.Tan(Mathf.Deg2Rad * SkewX);
			float degreeToDisY = width * Mathf.Tan(Mathf.Deg2Rad * SkewY);

			float minY = rectTransform.rect.yMin;
			float minX = rectTransform.rect.xMin;
			var temp = new UIVertex();
			for (int i = 0; i < vh.currentVertCount; i++)
			{
				vh.PopulateUIVertex(ref temp, i);
				temp.position += new Vector3(Mathf.Lerp(0, degreeToDisX, (temp.position.y - minY) / height), Mathf.Lerp(0, degreeToDisY, (temp.position.x - minX) / width), 0);
				vh.SetUIVertex(temp, i);
			}
		}
	}
}
