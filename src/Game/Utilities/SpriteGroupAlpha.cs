/*
 * Sets one alpha on every SpriteRenderer found under this object, itself included, every frame in
 * both edit and play mode, while keeping each renderer's RGB. The list is collected once, so
 * renderers added later are not affected.
 */
using UnityEngine;

namespace Game.Utilities
{
    [ExecuteAlways]
    public class SpriteGroupAlpha : MonoBehaviour
    {
        [Range(0.0f, 1.0f)] public float Alpha;

        private SpriteRenderer[] renderers;

        private void Awake()
        {
            // Collects only the renderers present, and by default active, at this moment.
            renderers = GetComponentsInChildren<SpriteRenderer>();
        }

        private void Reset()
        {
            // Re-collects the renderers when the component is reset in the editor.
            Awake();
        }

        private void Update()
        {
            foreach (SpriteRenderer sr in renderers)
            {
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, Alpha);
            }
        }
    }
}
