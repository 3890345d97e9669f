/*
 * Gives a sprite's shader the mask camera's render texture together with the sprite's screen
 * position and world scale. With autoScale on, the sprite is first stretched to cover the main
 * camera's whole view plus a small margin. Runs in edit mode too, and does nothing until the mask
 * camera, its texture and the property block exist.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Effects
{
    [ExecuteAlways]
    [RequireComponent(typeof(SpriteRenderer))]
    public class DynamicMasked : MonoBehaviour
    {
        /// <summary>
        /// Extra screen pixels added on every side when autoscaling, so the sprite's edges sit just
        /// outside the view.
        /// </summary>
        private const float SAFETY_MARGIN = 2f;

        [SerializeField] protected bool autoScale = true;

        MaterialPropertyBlock props = null;
        SpriteRenderer spriteRenderer = null;

        void Start()
        {
            props = new MaterialPropertyBlock();
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            if (DynamicMaskCamera.Instance == null ||
                DynamicMaskCamera.Instance.RenderTexture == null ||
                props == null
            ) return;
            
            if (autoScale)
                Autoscale();

            // Get existing
            spriteRenderer.GetPropertyBlock(props);


            // Updating belongs here
            Vector3 bottomBound = new Vector3(
                spriteRenderer.bounds.min.x,
                spriteRenderer.bounds.min.y,
                spriteRenderer.bounds.min.z
            );

            // The bounds' minimum corner is converted to screen pixels through the main camera and
            // passed as _Position.
            props.SetVector("_Position", Camera.main.WorldToScreenPoint(bottomBound));
            props.SetVector("_Scale", transform.lossyScale);
            props.SetTexture("_MaskTex", DynamicMaskCamera.Instance.RenderTexture);

            // Apply new
            spriteRenderer.SetPropertyBlock(props);
        }

        /// <summary>
        /// Sets the scale so the sprite spans the view: the view's world width divided by the
        /// sprite's width in units (pixels / pixelsPerUnit). For example, a view 20 units wide and
        /// a 100-pixel sprite at 100 pixels per unit give an x scale of 20.
        /// </summary>
        private void Autoscale()
        {
            Vector3 bottomLeft        = Camera.main.ScreenToWorldPoint(new Vector3(-SAFETY_MARGIN, -SAFETY_MARGIN, 10f));
            Vector3 topRight     = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width + SAFETY_MARGIN, Screen.height + SAFETY_MARGIN, 10f));

            Sprite sprite           = spriteRenderer.sprite; 
            
            transform.localScale    = new Vector3(
                (topRight.x - bottomLeft.x) / sprite.rect.width  * sprite.pixelsPerUnit,
                (topRight.y - bottomLeft.y) / sprite.rect.height * sprite.pixelsPerUnit,
                1f
            );
        }

    }
}
