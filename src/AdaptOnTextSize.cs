/*
 * Resizes this RectTransform horizontally to the preferred width of an assigned Text or
 * TextMeshProUGUI, on Awake and again every frame, and leaves the height untouched.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class AdaptOnTextSize : MonoBehaviour
{
    public MaskableGraphic TextComponent;
    Text text;
    TextMeshProUGUI textMesh;
    RectTransform rectTransform;

    /// <summary>
    /// Reads Text first and otherwise TextMeshProUGUI, so TextComponent must be one of the two.
    /// </summary>
    float Width {
        get 
        {
            if (text != null)
                return text.preferredWidth;

            return textMesh.preferredWidth;
        }
    }

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        text = TextComponent as Text;
        textMesh = TextComponent as TextMeshProUGUI;
        FixWidth();
    }

    void FixWidth()
    {
        if (Width != rectTransform.sizeDelta.x)
            rectTransform.sizeDelta = new Vector2(Width, rectTransform.sizeDelta.y);
    }

    // Update is called once per frame
    void Update()
    {
       FixWidth();
    }
}
