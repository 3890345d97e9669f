/*
 * Scrolls the main texture of the shared material by Time.time × speed, wrapped by % 1. For
 * example, speed.x 0.25 at 5 s gives an offset of 0.25. Because the material is shared, every
 * renderer that uses it moves too.
 */
using UnityEngine;
namespace Game.Effects
{
	[RequireComponent(typeof(Renderer))]
	[ExecuteAlways]
	public class UVOffsetAnimation : MonoBehaviour
	{
		[SerializeField]
		protected Vector2 speed;

		private Renderer _renderer;

		private void OnEnable()
		{
			_renderer = GetComponent<Renderer>();
		}

		private void Update()
		{
			_renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(Time.time * speed.x % 1f, Time.time * speed.y % 1f));
		}
	}
}
