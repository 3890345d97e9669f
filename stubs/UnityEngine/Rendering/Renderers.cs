// Stand-in for UnityEngine's renderers (engine, not rebuilt): nothing is drawn; they keep sorting, materials, property blocks and
// their own settings, and give world bounds from the transform and the sprite or mesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Renderer
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] int m_SortingOrder;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool instanced;
        [NonSerialized] readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public int sortingLayerID
        {
            get => m_SortingLayerID;
            set => m_SortingLayerID = value;
        }

        public string sortingLayerName
        {
            get => SortingLayer.IDToName(m_SortingLayerID);
            set => m_SortingLayerID = SortingLayer.NameToID(value);
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        public Material sharedMaterial
        {
            get => m_Materials.FirstOrDefault();
            set
            {
                m_Materials = new[] { value };
                instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set
            {
                m_Materials = (Material[])value.Clone();
                instanced = false;
            }
        }

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null)
                {
                    m_Materials = new[] { new Material(Shader.Find("Sprites/Default")) };
                    instanced = true;
                }
                return materials[0];
            }
            set => sharedMaterial = value;
        }

        /// <summary>This renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m)).ToArray();
                    instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        public Bounds bounds
        {
            get
            {
                var local = LocalBounds();
                Vector3 lo = local.min, hi = local.max;
                var b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
                }
                return b;
            }
        }

        /// <summary>The drawn area in the object's own space.</summary>
        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => block.CopyFrom(properties);

        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(block);
    }

    /// <summary>How a sprite fills its renderer.</summary>
    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public partial class SpriteRenderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] SpriteDrawMode m_DrawMode;
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public SpriteDrawMode drawMode
        {
            get => m_DrawMode;
            set => m_DrawMode = value;
        }

        /// <summary>The drawn size in sliced and tiled modes.</summary>
        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal override Bounds LocalBounds()
        {
            if (m_Sprite == null)
            {
                return base.LocalBounds();
            }
            // Sliced and tiled bounds are centred on the origin whatever the sprite's pivot. Unity
            // places the drawn size around the pivot.
            return m_DrawMode == SpriteDrawMode.Simple ? m_Sprite.bounds : new Bounds(Vector3.zero, m_Size);
        }
    }

    /// <summary>Masks sprites between two sorting positions.</summary>
    public class SpriteMask : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public int frontSortingLayerID { get; set; }

        public int frontSortingOrder { get; set; }

        public int backSortingLayerID { get; set; }

        public int backSortingOrder { get; set; }

        public bool isCustomRangeActive { get; set; }

        public float alphaCutoff { get; set; } = 0.5f;

        internal override Bounds LocalBounds() => m_Sprite != null ? m_Sprite.bounds : base.LocalBounds();
    }

    /// <summary>Draws a line through points.</summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                while (m_Positions.Count < value)
                {
                    m_Positions.Add(Vector3.zero);
                }
                m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < Math.Min(positions.Length, m_Positions.Count); i++)
            {
                m_Positions[i] = positions[i];
            }
        }
    }

    /// <summary>Draws the mesh of the object's MeshFilter.</summary>
    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            var mesh = GetComponent<MeshFilter>()?.sharedMesh;
            return mesh != null ? mesh.bounds : base.LocalBounds();
        }
    }

    /// <summary>Holds the mesh a MeshRenderer draws.</summary>
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        public Mesh mesh
        {
            // The getter hands back the shared mesh itself and makes a new empty one only when
            // none is set. Unity's MeshFilter.mesh instead duplicates an assigned shared mesh on
            // first access and returns that copy.
            get => m_Mesh ?? (m_Mesh = new Mesh());
            set => m_Mesh = value;
        }
    }

    /// <summary>The sorting layers by name and id; names other than Default get the next id on first use.</summary>
    public struct SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };

        /// <summary>
        /// Any non-empty name becomes a new layer, and its id is its position in this list in order
        /// of first use. In Unity, the layers come from the project's settings, and their ids are
        /// unique numbers rather than list positions.
        /// </summary>
        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            if (!names.Contains(name))
            {
                names.Add(name);
            }
            return names.IndexOf(name);
        }

        public static string IDToName(int id) => id >= 0 && id < names.Count ? names[id] : "";
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Sorts a hierarchy of renderers as one.</summary>
    public class SortingGroup : Behaviour
    {
        [SerializeField] int m_SortingOrder;

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }
    }
}
