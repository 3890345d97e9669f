// Stand-in for UnityEngine's textures, render textures, Sprite, Graphics and GPU readback (engine, not rebuilt): nothing is drawn;
// a texture made by code keeps its pixels (transparent until set) and counts its uploads, a render texture only its size.
using System;
using Unity.Collections;

namespace UnityEngine
{
    /// <summary>Pixel formats of a RenderTexture.</summary>
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }

    public partial class Texture
    {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        public virtual int width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public virtual int height
        {
            get => m_Height;
            set => m_Height = value;
        }

        /// <summary>Counts the uploads of the texture's pixels (Apply).</summary>
        public uint updateCount { get; protected set; }
    }

    public partial class Texture2D
    {
        [SerializeField] Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        Texture2D()
        {
        }

        public bool Resize(int width, int height)
        {
            base.width = width;
            base.height = height;
            m_Pixels = new Color[width * height];
            return true;
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < Math.Min(colors.Length, m_Pixels.Length); i++)
            {
                m_Pixels[i] = colors[i];
            }
        }

        public void Apply()
        {
            updateCount++;
        }

        /// <summary>Copies from the active render texture, which holds no pixels here: the area becomes transparent.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    if (destX + x >= 0 && destY + y >= 0 && destX + x < width && destY + y < height)
                    {
                        m_Pixels[(destY + y) * width + destX + x] = Color.clear;
                    }
                }
            }
        }
    }

    /// <summary>The size and format of a render texture.</summary>
    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits)
        {
            this.width = width;
            this.height = height;
            this.colorFormat = colorFormat;
            this.depthBufferBits = depthBufferBits;
        }

        public int width { get; set; }

        public int height { get; set; }

        public RenderTextureFormat colorFormat { get; set; }

        public int depthBufferBits { get; set; }

        public Rendering.TextureDimension dimension { get; set; }
    }

    public partial class RenderTexture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
            : this(new RenderTextureDescriptor(width, height, format, depth))
        {
        }

        public RenderTexture(RenderTextureDescriptor desc)
        {
            width = desc.width;
            height = desc.height;
            format = desc.colorFormat;
            depth = desc.depthBufferBits;
        }

        RenderTexture()
        {
        }

        /// <summary>The render texture that ReadPixels reads from.</summary>
        public static RenderTexture active { get; set; }

        public RenderTextureFormat format { get; set; }

        public int depth { get; set; }

        public void Release()
        {
        }
    }

    public partial class Sprite
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100f;

        /// <summary>A sprite showing part of a texture; the pivot is given in 0..1 of the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size), m_PixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };

        public Texture2D texture => m_Texture;

        public Rect rect => m_Rect;

        public float pixelsPerUnit => m_PixelsPerUnit;

        /// <summary>The sprite's area in its own units, around the pivot.</summary>
        public Bounds bounds => new Bounds((m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit, m_Rect.size / m_PixelsPerUnit);
    }

    /// <summary>Drawing commands; nothing is drawn here.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat = null, int pass = -1)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>The shape of a texture.</summary>
    public enum TextureDimension
    {
        Tex2D = 2,
        Tex3D = 3,
        Cube = 4
    }

    /// <summary>Reads a texture back from the GPU; here the request is done on the next frame, with transparent pixels.</summary>
    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src) => new AsyncGPUReadbackRequest(src.width * src.height, Time.frameCount);
    }

    /// <summary>A read-back of a texture's pixels.</summary>
    public struct AsyncGPUReadbackRequest
    {
        readonly int count;
        readonly int frame;

        internal AsyncGPUReadbackRequest(int count, int frame)
        {
            this.count = count;
            this.frame = frame;
        }

        public bool done => Time.frameCount > frame;

        public NativeArray<T> GetData<T>(int layer = 0) where T : struct => new NativeArray<T>(new T[count]);
    }
}

namespace Unity.Collections
{
    /// <summary>An array of values handed over by the engine.</summary>
    public struct NativeArray<T> where T : struct
    {
        readonly T[] items;

        public NativeArray(T[] array)
        {
            items = array;
        }

        public T[] ToArray() => (T[])items.Clone();
    }
}
