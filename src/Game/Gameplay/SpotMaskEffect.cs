/*
 * Feeds a mask render texture and two settings into this graphic's material every frame. Awake
 * gives the graphic its own material instance, so these values apply to this object alone. While
 * enabled, the component takes the texture for renderTextureIndex from the provider and swaps in
 * any texture that OnRenderTextureReady later reports for the same index. Update then writes
 * _Mask1, _Mask1_Alpha and _Mask1_Range.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Game.Effects;
using Game;
using MimeDex.Extensions;

namespace Game.Gameplay
{
    [RequireComponent(typeof(MaskableGraphic))]
    public class SpotMaskEffect : MonoBehaviour
    {
        [SerializeField]
        protected int renderTextureIndex;
        [Range(0f, 1f), SerializeField]
        protected float alpha;
        [Range(0f, 1f), SerializeField]
        protected float range;

        private MaskableGraphic _renderer;
        private RenderTexture texture;

        void Awake()
        {
            _renderer = GetComponent<MaskableGraphic>();
            _renderer.material = Instantiate(_renderer.material);
        }

        void OnEnable()
        {
            RenderTextureProvider.OnRenderTextureReady += UpdateTexture;
            texture = Singleton<RenderTextureProvider>.Instance.Get(renderTextureIndex);
        }

        void OnDisable()
        {
            RenderTextureProvider.OnRenderTextureReady -= UpdateTexture;
            // Disabling drops the texture reference; the next OnEnable fetches it again from the
            // provider.
            texture = null;
        }

        void UpdateTexture(int index, RenderTexture renderTexture)
        {
            if (renderTextureIndex != index)
                return;

            texture = renderTexture;
        }

        void Update() {
            if (_renderer == null || _renderer.material == null)
                return;
                
            _renderer.material.SetTexture("_Mask1", texture);
            _renderer.material.SetFloat("_Mask1_Alpha", alpha);
            _renderer.material.SetFloat("_Mask1_Range", range);
        }
    }
}
