/*
 * Sorts a particle renderer among sprites. Absolute mode uses a fixed layer name and order.
 * Otherwise it takes the layer of a SpriteRenderer, by default the nearest one on this object or a
 * parent, and keeps its order a fixed offset from that sprite's order. Each frame it also flips
 * local scale to undo negative world scale, in edit mode as well.
 */
using UnityEngine;

[AddComponentMenu("Effects/ParticleSystem2D")]
[RequireComponent(typeof(ParticleSystem))]
[ExecuteInEditMode]
public class ParticleSystem2D : MonoBehaviour
{
	public bool Absolute;

	public int RelativeOrder;
	public int SortingOrder;
	public string SortingLayer;

	ParticleSystemRenderer particleRenderer;
	public SpriteRenderer spriteRenderer;
    public bool UseParentAsSubject = true;

    // Start is called before the first frame update
    void Start()
	{
		particleRenderer = GetComponent<ParticleSystemRenderer>();

		if (Absolute){
			particleRenderer.sortingLayerName = SortingLayer;
            return;
        }

        if (UseParentAsSubject)
        {
            spriteRenderer = GetComponentInParent<SpriteRenderer>();
        }
        
        if (spriteRenderer != null)
			particleRenderer.sortingLayerID = spriteRenderer.sortingLayerID;	
    }

    // Update is called once per frame
    void Update()
	{
		if (Absolute) {
			particleRenderer.sortingOrder = SortingOrder;
		} else if (spriteRenderer != null)
			particleRenderer.sortingOrder = spriteRenderer.sortingOrder + RelativeOrder;
		else
			particleRenderer.sortingOrder = RelativeOrder;

		//Por enquanto, nao tem mirror.
		if (transform.lossyScale.x < 0)
			transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
		if (transform.lossyScale.y < 0)
			transform.localScale = new Vector3(transform.localScale.x, -transform.localScale.y, transform.localScale.z);
	}
}
