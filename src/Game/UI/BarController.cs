/*
 * Colors the attached Image by fill value: the filling color below 1, the filled color at 1 or
 * above.
 */
using UnityEngine;
using UnityEngine.UI;

using MimeDex.EventSystem;
using MimeDex.Extensions;

namespace Game.UI
{
	[RequireComponent(typeof(Image))]
	public class BarController : MonoBehaviour
	{
		[SerializeField] protected Color filledColor = new Color(106f / 255f, 191f / 255f, 110f / 255f);
		[SerializeField] protected Color fillingColor = new Color(1f, 202f / 255f, 41f / 255f);

		private Image image;

		private void Awake()
		{
			image = GetComponent<Image>();
		}

		public void SetValue(float value)
		{
			// Inactive objects keep their current color, so 0.5 gives the filling color only while
			// the bar is active.
			if (!gameObject.activeInHierarchy)
				return;

			image.color = value < 1f ? fillingColor : filledColor;
		}
	}
}
