/*
 * Shows a sprite's texture on a mesh shaped as the sprite's rectangle outline. Update sets the
 * texture on the renderer through a property block each frame, leaving the shared material
 * unchanged; the mesh itself is rebuilt only when gizmos are drawn for the selected object in the
 * editor.
 */
using MimeDex.Extensions;
using System.Linq;
using UnityEngine;

namespace Game.Effects.Waving
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class SpriteMesh : MonoBehaviour
	{
		public Sprite Sprite;
		public Material Material;

		public float PointsPerSide = 100;

		private MeshRenderer _renderer;
		private MeshFilter _filter;
		private MaterialPropertyBlock _propBlock;

		private void Awake()
		{
			_renderer = GetComponent<MeshRenderer>();
			_filter = GetComponent<MeshFilter>();
		}

		private void Update()
		{
			if (!Sprite)
				return;

			if (_propBlock == null)
				_propBlock = new MaterialPropertyBlock();

			_renderer.GetPropertyBlock(_propBlock);
			_propBlock.SetTexture("_MainTex", Sprite.texture);
			_renderer.SetPropertyBlock(_propBlock);
		}

		private void UpdateMesh()
		{
			if (!Sprite)
				return;

			// Sprite size in world units, e.g. 200 by 100 pixels at 100 pixels per unit gives 2 by
			// 1.
			var width = Sprite.rect.width / Sprite.pixelsPerUnit;
			var height = Sprite.rect.height / Sprite.pixelsPerUnit;
			var points = new Vector2[(int) (PointsPerSide * 4)];

			var index = 0;
			// The four loops trace the edges counter-clockwise from the bottom-left corner; each
			// stops one step short of its end corner, so every corner appears once.
			for (var i = 0f; i < PointsPerSide; i++)
			{
				points[index] = new Vector2(width * (i / PointsPerSide), 0);
				index++;
			}

			for (var i = 0f; i < PointsPerSide; i++)
			{
				points[index] = new Vector2(width, height * (i / PointsPerSide));
				index++;
			}

			for (var i = 0f; i < PointsPerSide; i++)
			{
				points[index] = new Vector2(width * (1 - i / PointsPerSide), height);
				index++;
			}


			for (var i = 0f; i < PointsPerSide; i++)
			{
				points[index] = new Vector2(0, height * (1 - i / PointsPerSide));
				index++;
			}

			// UVs are the points normalised to 0..1 across the rectangle.
			var uvs = points.Select(e => new Vector2(e.x / width, e.y / height)).ToArray();

			var mesh = new Mesh
			{
				vertices = points.Select(e => (Vector3) e).ToArray(),
				triangles = new Triangulator(points).Triangulate(),
				uv = uvs
			};

			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			_filter.mesh = mesh;
		}

		private void OnDrawGizmosSelected()
		{
			UpdateMesh();
		}
	}
}
