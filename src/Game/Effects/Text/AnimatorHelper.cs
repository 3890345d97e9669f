/*
 * Edits the per-character quads of a TextMeshPro mesh, scaling or shifting them from a cached copy
 * of the base geometry and then uploading the results. The constructor and RefreshCache take that
 * cache and the character count from the component's current text info, so after the text mesh is
 * rebuilt RefreshCache must run before further edits. Each edit writes into the live mesh arrays
 * and records the material index; UpdateMesh pushes only those meshes to the renderer and empties
 * the set, so edits stay invisible until it is called.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Game.Effects.Text
{
    public class AnimatorHelper
    {
        public int CharacterCount { get; private set; }
        public TMP_TextInfo TextInfo { get; private set; }
        public TextMeshProUGUI TextComponent { get; private set; }

        /// <summary>
        /// Base geometry; every cached edit starts from here, so repeated calls replace earlier
        /// scales or offsets instead of compounding them.
        /// </summary>
        private TMP_MeshInfo[] cachedMeshInfoVertexData;
        public TMP_MeshInfo[] cache => cachedMeshInfoVertexData;

		/// <summary>
		/// Material indices whose live arrays changed since the last UpdateMesh.
		/// </summary>
		HashSet<int> touched = new HashSet<int>();

		public AnimatorHelper(TextMeshProUGUI textComponent)
		{
			TextComponent = textComponent;
			TextInfo = textComponent.textInfo;

			cachedMeshInfoVertexData = TextInfo.CopyMeshInfoVertexData();
			CharacterCount = TextInfo.characterCount;
		}

        public void RefreshCache()
        {
			cachedMeshInfoVertexData = TextInfo.CopyMeshInfoVertexData();
			CharacterCount = TextInfo.characterCount;
		}

		/// <summary>
		/// from is inclusive and to exclusive; to must not exceed the character info array.
		/// </summary>
		public void SetVertexScaleRange(int from, int to, float value)
        {
			for (int i = from; i < to; i++)
            {
				var charInfo = TextInfo.characterInfo[i];
				UpdateVertexScale(charInfo, value);
			}

            UpdateMesh();
        }

        public void SetVertexScaleAll(float value)
        {
			for (int i = 0; i < CharacterCount; i++)
			{
				var charInfo = TextInfo.characterInfo[i];
				UpdateVertexScale(charInfo, value);
			}

			UpdateMesh();
		}

		public void UpdateVertexPosition(TMP_CharacterInfo charInfo, Vector3 offset, bool useCache = true)
        {
            var materialIndex = charInfo.materialReferenceIndex;
            var vertexIndex = charInfo.vertexIndex;
            // With useCache false the offset is added to the current live positions, so repeated
            // calls accumulate.
            var vertices = useCache ? cachedMeshInfoVertexData[materialIndex].vertices : TextInfo.meshInfo[materialIndex].vertices;
            var destinationVertices = TextInfo.meshInfo[materialIndex].vertices;

            if (vertexIndex >= vertices.Length)
                return;

            touched.Add(materialIndex);

            destinationVertices[vertexIndex] = vertices[vertexIndex] + offset;
            destinationVertices[vertexIndex + 1] = vertices[vertexIndex + 1] + offset;
            destinationVertices[vertexIndex + 2] = vertices[vertexIndex + 2] + offset;
            destinationVertices[vertexIndex + 3] = vertices[vertexIndex + 3] + offset;
        }

		public void UpdateMesh()
        {
			foreach (var index in touched)
			{
				// Copies the edited vertex, uv and colour arrays into the mesh object before
				// UpdateGeometry hands it to the renderer for that material.
				TextInfo.meshInfo[index].mesh.vertices = TextInfo.meshInfo[index].vertices;
				TextInfo.meshInfo[index].mesh.uv = TextInfo.meshInfo[index].uvs0;
				TextInfo.meshInfo[index].mesh.colors32 = TextInfo.meshInfo[index].colors32;

				TextComponent.UpdateGeometry(TextInfo.meshInfo[index].mesh, index);
			}
			touched.Clear();
		}

        public void UpdateVertexScale(TMP_CharacterInfo charInfo, float scale)
        {
            // These characters are skipped, leaving their vertex data untouched.
            if (char.IsWhiteSpace(charInfo.character) || char.IsControl(charInfo.character))
                return;

			var materialIndex = charInfo.materialReferenceIndex;
            touched.Add(materialIndex);

			var vertexIndex = charInfo.vertexIndex;
            var cachedVertices = cachedMeshInfoVertexData[materialIndex].vertices;
            // Centre of the quad from two diagonal corners, cast through Vector2 so depth is not
            // shifted; e.g. corners (10,0) and (20,10) give (15,5), and scale 0.5 then yields
            // (12.5,2.5) and (17.5,7.5).
            Vector3 offset = (Vector2)((cachedVertices[vertexIndex] + cachedVertices[vertexIndex + 2]) / 2f);
			var destinationVertices = TextInfo.meshInfo[materialIndex].vertices;

			destinationVertices[vertexIndex + 0] = (cachedVertices[vertexIndex + 0] - offset);
            destinationVertices[vertexIndex + 1] = (cachedVertices[vertexIndex + 1] - offset);
            destinationVertices[vertexIndex + 2] = (cachedVertices[vertexIndex + 2] - offset);
            destinationVertices[vertexIndex + 3] = (cachedVertices[vertexIndex + 3] - offset);

            // Scaling about the origin after the shift makes the quad shrink or grow around its
            // own centre; scale 0 collapses it to a point.
            var matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one * scale);
            destinationVertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 0]);
            destinationVertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 1]);
            destinationVertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 2]);
            destinationVertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 3]);

            destinationVertices[vertexIndex + 0] = (destinationVertices[vertexIndex + 0] + offset);
            destinationVertices[vertexIndex + 1] = (destinationVertices[vertexIndex + 1] + offset);
            destinationVertices[vertexIndex + 2] = (destinationVertices[vertexIndex + 2] + offset);
            destinationVertices[vertexIndex + 3] = (destinationVertices[vertexIndex + 3] + offset);


            // UVs and colours are restored from the cache too, undoing any earlier change to them
            // in the live arrays for this character.
            var cachedUvs = cachedMeshInfoVertexData[materialIndex].uvs0;
            var destinationUvs = TextInfo.meshInfo[materialIndex].uvs0;

            destinationUvs[vertexIndex + 0] = cachedUvs[vertexIndex + 0];
            destinationUvs[vertexIndex + 1] = cachedUvs[vertexIndex + 1];
            destinationUvs[vertexIndex + 2] = cachedUvs[vertexIndex + 2];
            destinationUvs[vertexIndex + 3] = cachedUvs[vertexIndex + 3];

            var cachedColors = cachedMeshInfoVertexData[materialIndex].colors32;
			var destinationColors = TextInfo.meshInfo[materialIndex].colors32;

			destinationColors[vertexIndex + 0] = cachedColors[vertexIndex + 0];
            destinationColors[vertexIndex + 1] = cachedColors[vertexIndex + 1];
            destinationColors[vertexIndex + 2] = cachedColors[vertexIndex + 2];
            destinationColors[vertexIndex + 3] = cachedColors[vertexIndex + 3];
        }
    }
}
