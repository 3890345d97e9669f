// Stand-in for Coffee's UIParticle (ParticleEffectForUGUI, outside code, not rebuilt): a UI graphic that keeps its colour and scale; no particles are drawn.
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    /// <summary>Shows particle systems inside a UI canvas.</summary>
    public class UIParticle : MaskableGraphic
    {
        public float scale = 1f;
    }
}
