/*
 * Steps a renderer's _EffectTex through frames at a fixed interval, and each frame passes the
 * screen size and the object's screen position to the shader. Each change of frame also writes
 * _EffectScale and a new random _RandomOffset.
 */
using UnityEngine;

namespace Game.Effects
{
    [RequireComponent(typeof(Renderer))]
    public class SpineAnimatedTexture : MonoBehaviour
    {
        /// <summary>
        /// Seconds between frame changes: 0.1 gives about ten changes per second.
        /// </summary>
        [SerializeField] protected float frameRate = 0.1f;
        [SerializeField] protected float effectScale = 50f;
        [SerializeField] protected Texture[] frames = null;

        private Renderer _renderer = null;
        private MaterialPropertyBlock properties = null;
        private int currentFrame;
        private float timer;
        
        void Awake()
        {
            properties = new MaterialPropertyBlock();
            _renderer = GetComponent<Renderer>();

            // Shows frame 0 at once, since currentFrame starts at zero. frames must hold at least
            // one texture.
            SetTexture(currentFrame);
        }

        void Update()
        {
            _renderer.GetPropertyBlock(properties);
            properties.SetVector("_ScreenSize", new Vector4(Screen.width, Screen.height, 1, 1));
            properties.SetVector("_CenterOffset", Camera.main.WorldToScreenPoint(transform.position));
            _renderer.SetPropertyBlock(properties);

            timer += Time.deltaTime;

            if(timer > frameRate)
            {
                // The timer is set back to zero, not reduced by frameRate, so any time past the
                // interval is dropped.
                timer = 0f;
                // Wraps around: with 4 frames the order is 0, 1, 2, 3, 0.
                currentFrame = (currentFrame + 1) % frames.Length;
                SetTexture(currentFrame);
            }
        }

        private void SetTexture(int index)
        {
            _renderer.GetPropertyBlock(properties);
            properties.SetTexture("_EffectTex", frames[index]);
            properties.SetFloat("_EffectScale", effectScale);
            // insideUnitSphere gives a point within radius 1. It is stored as a Vector4 with w set
            // to zero.
            properties.SetVector("_RandomOffset", Random.insideUnitSphere);
            _renderer.SetPropertyBlock(properties);
        }
    }
}
