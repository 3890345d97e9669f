// Stand-in for the X-PostProcessing library's radial blur renderer (outside code, not rebuilt): plain, draws nothing; named only by RadialBlur's [PostProcess].
namespace XPostProcessing
{
    /// <summary>Renderer of the RadialBlur settings.</summary>
    public sealed class RadialBlurRenderer
    {
    }
}
