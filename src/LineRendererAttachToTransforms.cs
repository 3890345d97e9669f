/*
 * Each LateUpdate, in edit mode too, resizes the line renderer to the transform list and copies
 * each transform's world position into the matching point.
 */
using UnityEngine;

[ExecuteAlways]
public class LineRendererAttachToTransforms : MonoBehaviour
{
    [SerializeField] protected LineRenderer lineRenderer;
    [SerializeField] protected Transform[] Transforms;

    private void LateUpdate()
    {
        if (lineRenderer == null)
            return;

        if (lineRenderer.positionCount != Transforms.Length)
            lineRenderer.positionCount = Transforms.Length;

        // Every Transforms entry must be assigned.
        for (var i = 0; i < lineRenderer.positionCount; i++)
            lineRenderer.SetPosition(i, Transforms[i].position);
    }
}
