/*
 * Writes a sprite's texture into a renderer's _MaskTex together with a scale and a position, built
 * from Scale and Position, that place the mask in the texture's own units. The properties are
 * computed once, in Awake. When the object is selected, a red gizmo shows the mask's world
 * rectangle.
 */
using UnityEngine;

namespace Game.Effects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class TextureMaskingOptions : MonoBehaviour
    {
        public Sprite Mask;
        public Vector3 Position;
        public Vector3 Scale = Vector3.one;
        public bool Absolute;
        Renderer _renderer;

        private void Awake()
        {
            _renderer = GetComponent<Renderer>();
            UpdateMaterialProperty();
        }

        void UpdateMaterialProperty()
        {
            if (Mask == null)
            {
                return;
            }

            MaterialPropertyBlock props = new MaterialPropertyBlock();
            _renderer.GetPropertyBlock(props);

            // SPRITE SIZE
            var spriteSize = 1 / ((Mask.texture.width) / (Mask.pixelsPerUnit));
            // Height-to-width ratio. The y scale is multiplied by it so masks that are not square
            // keep their proportions.
            var textureScale = (float)Mask.texture.height / Mask.texture.width;

            var scale = new Vector3(Scale.x, Scale.y * textureScale, Scale.z);
            // With Position (1,0,0), Scale 1 and spriteSize 0.5, the x of mapPosition is 0.5;
            // after the 0.5 shift, _Position x is 0 and _Scale x is 2.
            var mapPosition = new Vector3(Position.x / scale.x, Position.y / scale.y, Position.z) * spriteSize;

            props.SetTexture("_MaskTex", Mask.texture);
            props.SetVector("_Scale", scale / spriteSize);
            props.SetVector("_Position", mapPosition - Vector3.one * 0.5f);

            // Should use "default" texture filtering to make masked texture pixel-perfect
            _renderer.SetPropertyBlock(props);
        }

        private void OnDrawGizmosSelected()
        {
            if (Mask == null)
                return;

            Gizmos.color = Color.red;
            // Size in world units, Scale times texture pixels over pixels per unit. With Absolute
            // the rectangle is drawn at Position itself; otherwise it is offset from the object's
            // position.
            var size = new Vector2(Scale.x * Mask.texture.width / Mask.pixelsPerUnit, Scale.y * Mask.texture.height / Mask.pixelsPerUnit);
            if(Absolute)
                GizmosUtils.DrawSquare(Position, size);
            else
                GizmosUtils.DrawSquare(transform.position + Position, size);
        }
    }
}
