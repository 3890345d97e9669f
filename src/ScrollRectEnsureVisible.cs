/*
 * Scrolls a ScrollRect's content vertically just enough to bring a target item fully inside this
 * object's height, and does nothing when it already fits.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectEnsureVisible : MonoBehaviour
{
    public float _AnimTime = 0.15f;
    public bool _LockX = false;
    public bool _LockY = true;
    public RectTransform _MaskTransform;
    public Vector2 _ButtonDistance;

    ScrollRect mScrollRect;
    RectTransform mContent;

    void Awake()
    {
        mScrollRect = GetComponent<ScrollRect>();
        mContent = mScrollRect.content;
    }

    public void CenterOnItem(RectTransform target)
    {
        var myRect = GetComponent<RectTransform>();

        var itemCenterPositionInScrollView = (Vector3)target.anchoredPosition;

        // Example: content at y 0, item at y -500 with height 100 and a viewport of 400 gives a
        // distance of 600. The content then moves up by 200, putting the item's bottom at the
        // viewport's bottom.
        var distance = (-mContent.anchoredPosition.y - itemCenterPositionInScrollView.y) + target.rect.height;

        if (distance > myRect.rect.height)
        {
            mContent.anchoredPosition = new Vector2(mContent.anchoredPosition.x, mContent.anchoredPosition.y + distance - myRect.rect.height);
        }
        else if (distance < target.rect.height)
        {
            mContent.anchoredPosition = new Vector2(mContent.anchoredPosition.x, mContent.anchoredPosition.y + distance - target.rect.height);
        }
    }
}
