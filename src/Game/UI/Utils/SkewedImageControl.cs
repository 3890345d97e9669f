/*
 * Copies the inspector skew angles onto the SkewedImage every frame, in the editor too. Its
 * setters rebuild only on change, so an unchanged value costs no mesh work.
 */
using UnityEngine;

namespace Game.UI.Utils
{
	[RequireComponent(typeof(SkewedImage))]
	[ExecuteAlways]
	public class SkewedImageControl : MonoBehaviour
	{
		[Range(-90f, 90f)]
		[SerializeField]
		protected float skewX;
		[Range(-90f, 90f)]
		[SerializeField]
		protected float skewY;

		private SkewedImage skewedImage;

		private void Awake()
		{
			skewedImage = GetComponent<SkewedImage>();
			// Applies the skew at once, before the first Update.
			Update();
		}

		private void Update()
		{
			skewedImage.SkewX = skewX;
			skewedImage.SkewY = skewY;
		}
	}
}
