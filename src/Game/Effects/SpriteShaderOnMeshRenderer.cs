/*
 * Each frame, in edit mode too, writes a sprite's texture and a tint colour into the renderer's
 * _MainTex and _Color through a property block.
 */
using UnityEngine;

namespace Game.Effects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class SpriteShaderOnMeshRenderer : MonoBehaviour
    {
        public Sprite Sprite;
        public Color Tint;

        Renderer _renderer = null;
        MaterialPropertyBlock _propBlock;

        void Awake()
        {
            _renderer = GetComponent<Renderer>();
        }

        void Update()
        {
            // Created here on first use. The existing overrides are read first, so other
            // properties survive.
            if (_propBlock == null)
                _propBlock = new MaterialPropertyBlock();

            _renderer.GetPropertyBlock(_propBlock);

            // With no sprite, _MainTex keeps whatever value it already had.
            if (Sprite != null) _propBlock.SetTexture("_MainTex", Sprite.texture);
            _propBlock.SetColor("_Color", Tint);
            

            _renderer.SetPropertyBlock(_propBlock);
        }
    }
}
