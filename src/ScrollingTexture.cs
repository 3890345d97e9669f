/*
 * At Awake, applies a chosen shader, texture and sorting to one material slot. LateUpdate then
 * scrolls that texture by adding uvAnimationRate over time and setting the result as its offset.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ScrollingTexture : MonoBehaviour
{
	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	Vector2 uvOffset = Vector2.zero;
	public Texture texture;
	public Shader shader;
	public string SortingLayer;
	public int SortingOrder;

	public Mesh StandardMesh;
	
	Renderer scrollingRenderer;

	void Awake()
	{
		scrollingRenderer = GetComponent<Renderer>();
		scrollingRenderer.materials[materialIndex].shader = shader;
		scrollingRenderer.materials[materialIndex].SetTexture(textureName, texture);
		scrollingRenderer.sortingOrder = SortingOrder;
		scrollingRenderer.sortingLayerName = SortingLayer;
	}

	void LateUpdate()
	{
		// The offset keeps growing while the renderer is disabled, so the pattern resumes where
		// elapsed time would have carried it.
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		if(scrollingRenderer.enabled )
		{
			scrollingRenderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
		}
	}
}
