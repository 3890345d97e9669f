// Stand-in for UnityEngine.Transform (engine, not rebuilt): the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Position, rotation, scale and place in the hierarchy of a GameObject.</summary>
    public partial class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        [System.NonSerialized] Transform parentTransform;
        [System.NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public bool hasChanged { get; set; }

        /// <summary>Takes the place of the transform a RectTransform replaces.</summary>
        internal virtual void TakeOver(Transform old)
        {
            m_LocalPosition = old.m_LocalPosition;
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (var c in children)
            {
                c.parentTransform = this;
            }
        }

        #region Local and world space

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set
            {
                m_LocalPosition = value;
                hasChanged = true;
            }
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set
            {
                m_LocalRotation = value;
                hasChanged = true;
            }
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set
            {
                m_LocalScale = value;
                hasChanged = true;
            }
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale);

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition), m_LocalScale);
        }

        static Vector3 Divide(Vector3 v, Vector3 s)
            => new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

        #endregion

        #region Hierarchy

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>
        /// No check here stops a transform from being parented under itself or its own child; Unity
        /// refuses such a parent.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
            {
                return;
            }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            var sceneBefore = gameObject.scene;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                gameObject.SetScene(sceneBefore);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var parentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = Divide(scale, parentScale);
            }
            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive)
            {
                EngineLoop.Activate(gameObject);
            }
            else if (wasActive && !isActive)
            {
                EngineLoop.Deactivate(gameObject);
            }
        }

        /// <summary>Parents a clone under construction, without activation or position changes.</summary>
        internal void SetParentSilently(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p.children.Add(this);
        }

        internal void DetachFromParent()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentTransform)
            {
                if (t == p)
                {
                    return true;
                }
            }
            return false;
        }

        public Transform Find(string path)
        {
            var parts = path.Split(new[] { '/' }, 2);
            var child = children.FirstOrDefault(c => c.name == parts[0]);
            if (child == null || parts.Length == 1)
            {
                return child;
            }
            return child.Find(parts[1]);
        }

        /// <summary>
        /// A root gives 0 here, where Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        /// <summary>
        /// On a root this does nothing, where Unity reorders the scene's root objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                return;
            }
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        #endregion
    }

    /// <summary>Position, size, anchors and pivot of a rectangle in a UI canvas.</summary>
    public partial class RectTransform : Transform
    {
    }
}
