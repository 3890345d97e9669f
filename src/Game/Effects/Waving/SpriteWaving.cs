/*
 * Feeds the wave settings to this object's renderer each frame through a property block, so each
 * object keeps its own values on a shared material and edits show in the editor too.
 */
using UnityEngine;

namespace Game.Effects.Waving
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Renderer))]
	public class SpriteWaving : MonoBehaviour
	{
		public float WaveSizeX = 0.25f;
		public float WaveSizeY = 0.25f;
		public float WaveSpeed = 4f;
		public float PositionScale = 4f;

		private Renderer _renderer;
		private MaterialPropertyBlock _propBlock;

		private void Awake()
		{
			_renderer = GetComponent<Renderer>();
		}

		private void Update()
		{
			if (_propBlock == null)
				_propBlock = new MaterialPropertyBlock();

			_renderer.GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_WaveSizeX", WaveSizeX);
			_propBlock.SetFloat("_WaveSizeY", WaveSizeY);
			_propBlock.SetFloat("_WaveSpeed", WaveSpeed);
			_propBlock.SetFloat("_PositionScale", PositionScale);
			_renderer.SetPropertyBlock(_propBlock);
		}
	}
}
