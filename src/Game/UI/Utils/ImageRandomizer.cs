/*
 * Gives the Image a sprite from the Sprites array once, at Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Utils
{
	[RequireComponent(typeof(Image))]
	public class ImageRandomizer : MonoBehaviour
	{

		[SerializeField]
		protected Sprite[] Sprites;

		private Image imageComponent;

		private void Awake()
		{
			imageComponent = GetComponent<Image>();
			imageComponent.sprite = Sprites.Sample();
		}
	}
}
