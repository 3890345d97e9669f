/*
 * Stretches and rotates a sprite each frame so it spans two transforms, and hides it when their
 * distance falls outside an open range. The scale is computed once in Start, with the x component
 * divided by the object's world x scale. It is then passed to ScaleUtils.AlignSpriteToVectors
 * along with both end points.
 */
using UnityEngine;

namespace Game.Gameplay
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class GraphicalGameObjectsLinker : MonoBehaviour
    {
        [SerializeField]
        protected Transform fromTransform;
        [SerializeField]
        protected Transform toTransform;
        [SerializeField]
        protected Vector3 baseScale = new Vector3(1, 1, 1);
        [SerializeField]
        protected float maxDistance = 9999;
        [SerializeField]
        protected float minDistance = 0;

        SpriteRenderer spriteRenderer;

        Vector3 scale;

        private void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            this.scale = baseScale;
            // For example, baseScale.x 1 with lossyScale.x 2 gives 0.5.
            this.scale.x /= this.transform.lossyScale.x;
        }

        private void LateUpdate()
        {
            var own = fromTransform.position;
            var to = toTransform.position;

            var distance = (own - to).magnitude;
            // Both bounds are exclusive, so a distance exactly equal to minDistance or maxDistance
            // hides the sprite; alignment still runs while it is hidden.
            spriteRenderer.enabled = distance < maxDistance && distance > minDistance;
            ScaleUtils.AlignSpriteToVectors(spriteRenderer, own, to, scale);
        }
    }
}
