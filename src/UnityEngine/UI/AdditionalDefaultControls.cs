/*
 * Builds a tooltip hierarchy in code. The root is a sliced Image named Tooltip, with a hidden
 * child Panel that has its own sorting Canvas, and a centred black Text label fills the panel. The
 * root gets a Tooltip component whose target is the panel, so pointer enter, exit and submit on
 * the root control the panel. SetParentAndAlign attaches each child and calls SetLayerRecursively
 * to copy the parent's layer down the child's subtree.
 */
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Object used to manage the creation of GameObjects that are aware of the Unity UI system.
    /// </summary>
    public static class AdditionalDefaultControls
    {
        public static GameObject CreateTooltip(DefaultControls.Resources resources)
        {
            var root = DefaultControls.CreateImage(resources);
            var rootImage = root.GetComponent<Image>();
            rootImage.sprite = resources.standard;
            rootImage.type = Image.Type.Sliced;

            root.name = "Tooltip";

            GameObject panel = new GameObject("Panel");
            GameObject labelGo = new GameObject("Text");

            // Parenting the panel first and then the label gives the chain root, Panel, Text, and
            // each call copies its parent's layer.
            SetParentAndAlign(panel, root);
            SetParentAndAlign(labelGo, panel);

            var tooltipImage = panel.AddComponent<Image>();
            tooltipImage.sprite = resources.standard;
            tooltipImage.type = Image.Type.Sliced;
            // Anchored and pivoted at the top centre, the 100 by 30 panel hangs 100 units below
            // the root's top edge.
            tooltipImage.rectTransform.anchorMax = new Vector2(0.5f, 1f);
            tooltipImage.rectTransform.anchorMin = new Vector2(0.5f, 1f);
            tooltipImage.rectTransform.anchoredPosition = new Vector2(0, -100);
            tooltipImage.rectTransform.sizeDelta = new Vector2(100, 30);
            tooltipImage.rectTransform.pivot = new Vector2(0.5f, 1f);


            var text = labelGo.AddComponent<Text>();
            text.text = "Tooltip";
            // Stretches the label over the whole panel with zero offsets.
            text.rectTransform.anchorMax = Vector2.one;
            text.rectTransform.anchorMin = Vector2.zero;
            text.rectTransform.offsetMin = Vector2.zero;
            text.rectTransform.offsetMax = Vector2.zero;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = Color.black;

            var tooltip = root.AddComponent<Tooltip>();
            // Links the Tooltip to the panel, so showing and hiding act on the panel and not on
            // the root.
            tooltip.m_TooltipTarget = panel.GetComponent<RectTransform>();

            // Keeps the panel hidden until the Tooltip shows it.
            panel.SetActive(false);

            // A Canvas with overrideSorting and sortingOrder 3000 draws the panel above canvases
            // that have lower sorting orders.
            Canvas canvas = panel.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 3000;

            return root;
        }

        
        private static void SetParentAndAlign(GameObject child, GameObject parent)
        {
            // With a null parent, the child stays unparented and keeps its current layer.
            if (parent == null)
                return;

            // Passing false for worldPositionStays keeps the child's local position, rotation and
            // scale under the new parent.
            child.transform.SetParent(parent.transform, false);
            SetLayerRecursively(child, parent.layer);
        }

        private static void SetLayerRecursively(GameObject go, int layer)
        {
            // Recurses depth-first so every descendant ends up on the same layer.
            go.layer = layer;
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
                SetLayerRecursively(t.GetChild(i).gameObject, layer);
        }
    }
}
