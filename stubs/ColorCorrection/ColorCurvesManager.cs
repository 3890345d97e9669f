// Stand-in for the Dynamic Color Correction asset's ColorCurvesManager (outside code, not rebuilt): keeps its blend factor; nothing is drawn.
using UnityEngine;

namespace com.cortastudios.DynamicColorCorrection
{
    /// <summary>Blends between colour-correction curves by Factor.</summary>
    public class ColorCurvesManager : MonoBehaviour
    {
        public float Factor;
    }
}
