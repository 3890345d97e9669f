using UnityEngine;

/// <summary>
/// Copies the linked transform's position plus the offset each frame, never its rotation or scale.
/// </summary>
public class LinkToTransform : MonoBehaviour
{
	[SerializeField] protected Transform linkedTransform;
	[SerializeField] protected Vector3 offset;

    // Start is called before the first frame update
    void Start()
    {
		transform.position = linkedTransform.position + offset;
    }

    // Update is called once per frame
    void Update()
    {
		transform.position = linkedTransform.position + offset;
	}

    /// <summary>
    /// Setting it again in LateUpdate catches a target that moved after this object's Update.
    /// </summary>
    void LateUpdate()
    {
		transform.position = linkedTransform.position + offset;
	}
}
