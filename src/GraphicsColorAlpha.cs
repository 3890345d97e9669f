/*
 * Pushes an inspector color onto a Spine skeleton, a SpriteRenderer, or a renderer's shared
 * material, found on the reference transform or on this one. It runs on enable and, with
 * updateAlways, every frame, in edit mode too.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

[ExecuteAlways]
public class GraphicsColorAlpha : MonoBehaviour {
	[SerializeField] protected UnityEngine.Transform reference;
	[SerializeField] protected Color color = new Color(1,1,1,1);
	[SerializeField] protected bool updateAlways = true;

	private Skeleton skeleton;
	private SpriteRenderer spriteRenderer;
	private Renderer baseRenderer;

	void OnEnable() {
		var target = reference != null ? reference : transform;
		skeleton = target.GetComponent<ISkeletonAnimation>()?.Skeleton;
		spriteRenderer = target.GetComponent<SpriteRenderer>();
		baseRenderer = target.GetComponent<Renderer>();
		UpdateColor();
	}

	void Update() {
		if (updateAlways)
			UpdateColor();
	}

	void UpdateColor() {
		if (skeleton != null)
		{
			skeleton.R = color.r;
			skeleton.G = color.g;
			skeleton.B = color.b;
			skeleton.A = color.a;
		}
		if (spriteRenderer != null)
		{
			spriteRenderer.color = color;
		}
		else if(baseRenderer != null && baseRenderer.sharedMaterial != null)
		{
			baseRenderer.sharedMaterial.color = color;
		}
	}
}
