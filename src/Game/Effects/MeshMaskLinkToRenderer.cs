/*
 * Every LateUpdate puts the MeshMask's back one sorting order below the linked renderer and its
 * front one above, on that renderer's layer. For example, order 5 gives back 4 and front 6.
 */
using UnityEngine;

namespace Game.Effects
{
    [ExecuteAlways]
    [RequireComponent(typeof(MeshMask))]
    public class MeshMaskLinkToRenderer : MonoBehaviour
    {
        [SerializeField] protected Renderer Renderer;

        MeshMask meshMask;
        
        void Awake()
        {
            meshMask = GetComponent<MeshMask>();
        }

        void LateUpdate()
        {
            if (Renderer == null) return;

            meshMask.SetBack (Renderer.sortingLayerName, Renderer.sortingOrder - 1);
            meshMask.SetFront(Renderer.sortingLayerName, Renderer.sortingOrder + 1);
        }
    }
}
