// Stand-in for UnityEngine's Canvas, CanvasGroup and CanvasRenderer (engine, not rebuilt): settings kept; a root screen-space
// canvas spans the screen in pixels (scaled by its scale factor) each frame.
using System;

namespace UnityEngine
{
    /// <summary>How a canvas is placed.</summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>The root of a UI hierarchy.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_Camera;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] float m_ScaleFactor = 1f;

        public Camera worldCamera
        {
            get => m_Camera;
            set => m_Camera = value;
        }

        public bool overrideSorting
        {
            get => m_OverrideSorting;
            set => m_OverrideSorting = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        public int sortingLayerID
        {
            get => m_SortingLayerID;
            set => m_SortingLayerID = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value;
        }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = value;
        }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                foreach (var c in GetComponentsInParent<Canvas>())
                {
                    root = c;
                }
                return root;
            }
        }

        internal override void OnEngineEnable() => FitScreen();

        internal override void EngineUpdate() => FitScreen();

        /// <summary>A root screen-space canvas covers the screen: its world space is screen pixels.</summary>
        internal void FitScreen()
        {
            if (!isRootCanvas || m_RenderMode == RenderMode.WorldSpace || !(transform is RectTransform rt))
            {
                return;
            }
            float s = m_ScaleFactor <= 0 ? 1f : m_ScaleFactor;
            rt.localScale = new Vector3(s, s, s);
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, rt.position.z);
        }
    }

    /// <summary>Fades and blocks the UI under it.</summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }

        /// <summary>Whether the enabled groups over an object let it take the given part (interaction or raycasts).</summary>
        internal static bool Allows(Transform t, Func<CanvasGroup, bool> part)
        {
            for (; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                    {
                        continue;
                    }
                    if (!part(g))
                    {
                        return false;
                    }
                    if (g.m_IgnoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>What a UI graphic draws with (nothing is drawn).</summary>
    public class CanvasRenderer : Component
    {
    }
}
