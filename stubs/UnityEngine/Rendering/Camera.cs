// Stand-in for UnityEngine's Camera (engine, not rebuilt): nothing is drawn; converts between world, viewport and screen from the
// camera transform, its orthographic size (or field of view when not orthographic), its viewport rect and the screen or target size.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera
    {
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] RenderTexture m_TargetTexture;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }

        public float fieldOfView
        {
            get => m_FieldOfView;
            set => m_FieldOfView = value;
        }

        /// <summary>The part of the screen drawn into, in 0..1 of the screen.</summary>
        public Rect rect
        {
            get => m_Rect;
            set => m_Rect = value;
        }

        public RenderTexture targetTexture
        {
            get => m_TargetTexture;
            set => m_TargetTexture = value;
        }

        /// <summary>The rect in pixels of the screen, or of the target texture when there is one.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        public int pixelWidth => (int)pixelRect.width;

        public int pixelHeight => (int)pixelRect.height;

        public float aspect => pixelRect.height == 0 ? 1f : pixelRect.width / pixelRect.height;

        #region Conversions

        /// <summary>Half the view's height at a distance in front of the camera.</summary>
        float HalfHeight(float distance) => m_Orthographic ? m_OrthographicSize : distance * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z), w = h * aspect;
            return new Vector3(local.x / w * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z), w = h * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * w, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        /// <summary>A ray from the near plane through a screen point: along the view for an orthographic camera, from the eye otherwise.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var v = ScreenToViewportPoint(position);
            var near = ViewportToWorldPoint(new Vector3(v.x, v.y, m_NearClipPlane));
            return new Ray(near, m_Orthographic ? transform.forward : near - transform.position);
        }

        #endregion
    }
}
