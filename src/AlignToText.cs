/*
 * Places another UI element at the left or right edge of this object's text. It offsets a stored
 * base position by half the text's preferred width and recomputes whenever that width changes, in
 * edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AlignToText : MonoBehaviour
{
	public enum AlignType
	{
		Left, Right
	}

    public RectTransform ItemToAlign;
    public AlignType Align;
    public Vector2 initialPosition;

    Text text;
    TMPro.TextMeshProUGUI textMesh;
    float textWidth= 0;

    void Awake()
    {
        text = GetComponent<Text>();
        textMesh = GetComponent<TMPro.TextMeshProUGUI>();
        UpdatePosition();
    }

    // Update is called once per frame
    void Update()
    {
        // Comparing against the cached width skips rewriting the position on frames where the text
        // has not changed size.
        if (textWidth != CurrentTextWidth)
        {
            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        textWidth = CurrentTextWidth;
       
        AlignItem(
			(Align == AlignType.Left ? Vector2.left : Vector2.right));
    }

    float CurrentTextWidth
    {
        get
        {
            if (text != null)
                return text.preferredWidth;
            if (textMesh != null)
                return textMesh.preferredWidth;
            Debug.LogError("No Text nor TextMeshPro assigned to the current component.");
            return 0;
        }
    }

    void AlignItem(Vector2 direction)
    {
        // For example, initialPosition (0,0) with a text width of 120 and Right alignment gives an
        // anchoredPosition of (60,0).
        ItemToAlign.anchoredPosition = initialPosition + direction * (textWidth / 2);
    }

    Vector2 LeftPosition
    {
        get
        {
            return initialPosition + Vector2.left * (textWidth / 2);
        }
    }
}
