// Stand-in for Unity engine types shared between the engine's modules (engine, not rebuilt): each module's folder adds the
// members of the types it owns (rendering: Sprite to Camera; audio and animation: AudioClip to Animator).
namespace UnityEngine
{
    /// <summary>A texture.</summary>
    public partial class Texture : Object
    {
    }

    /// <summary>A texture held in memory.</summary>
    public partial class Texture2D : Texture
    {
    }

    /// <summary>A texture drawn into by a camera.</summary>
    public partial class RenderTexture : Texture
    {
    }

    /// <summary>A 2D image cut from a texture.</summary>
    public partial class Sprite : Object
    {
    }

    /// <summary>A shader and its properties' values.</summary>
    public partial class Material : Object
    {
    }

    /// <summary>A shader.</summary>
    public partial class Shader : Object
    {
    }

    /// <summary>A mesh.</summary>
    public partial class Mesh : Object
    {
    }

    /// <summary>Base of the components that draw.</summary>
    public partial class Renderer : Component
    {
    }

    /// <summary>Draws a sprite.</summary>
    public partial class SpriteRenderer : Renderer
    {
    }

    /// <summary>A camera.</summary>
    public partial class Camera : Behaviour
    {
    }

    /// <summary>A 2D collider.</summary>
    public partial class Collider2D : Behaviour
    {
    }

    /// <summary>An audio clip.</summary>
    public partial class AudioClip : Object
    {
    }

    /// <summary>Plays audio clips.</summary>
    public partial class AudioSource : Behaviour
    {
    }

    /// <summary>Runs an animator controller's states.</summary>
    public partial class Animator : Behaviour
    {
    }
}
