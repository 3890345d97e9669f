// Stand-in for UnityEngine's Mesh, Light and Gizmos (engine, not rebuilt): a mesh keeps its arrays and bounds, a light its settings;
// gizmos draw nothing.
using System.Linq;

namespace UnityEngine
{
    public partial class Mesh
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = (Vector3[])value.Clone();
        }

        public int[] triangles { get; set; } = new int[0];

        public Vector2[] uv { get; set; } = new Vector2[0];

        public Color32[] colors32 { get; set; } = new Color32[0];

        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            var b = new Bounds(m_Vertices.FirstOrDefault(), Vector3.zero);
            foreach (var v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        public void RecalculateNormals()
        {
        }
    }

    /// <summary>A light (nothing is lit here).</summary>
    public class Light : Behaviour
    {
        [SerializeField] float m_Intensity = 1f;

        public float intensity
        {
            get => m_Intensity;
            set => m_Intensity = value;
        }
    }

    /// <summary>Editor drawing helpers; they draw nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
