/*
 * Keeps a UI balloon placed over a world object, putting it above the object's upper point or
 * below its lower point, whichever side of the screen has more room, with an optional tab that
 * points at the object. Awake caches the canvas, the parent container and the tab's parent, and
 * Start waits one frame before reading the subject's offsets through SubjectPosition. Each
 * LateUpdate optionally re-reads those offsets, then calls Refresh. UpdatePosition maps world
 * points to the screen with Camera.main, then into UI space with the canvas camera, and clamps the
 * balloon and the tab inside their parents. With no subject, the balloon sits at its offsets alone
 * and the tab is moved far away.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class AnchorUIToWorld : MonoBehaviour
{
    private enum Positions
    {
        Up,
        Down,
        Left,
        Right
    }

    public GameObject Subject;
    public RectTransform Tab;
    [Tooltip("Use the renderer size to estimate the upper and the lower position of the subject")]
    public bool DetectSubjectSize = true;
    public bool DetectSubjectOnUpdate;
    public bool AllowFootAlignment = true;
    public Vector2 MiddleScreenReference = new Vector2(0.5f, 0.5f);
    public Vector2 Offset;
    [Tooltip("This is to avoid the Tab to flicker from left to right when the distance is changing only a little bit.")]
    public float FlickerTolerance = 0.1f;

    private RectTransform Container;
    private RectTransform Item;
    private RectTransform TabContainer;
    private Canvas currentCanvas;
    /// <summary>
    /// Starts at infinity so the first distance check always passes and the tab scale gets set;
    /// DetectSize resets it the same way.
    /// </summary>
    private Vector2 prevTabPosition = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
    /// <summary>
    /// Set only by SetSubject and added on top of Offset, both when following a subject and when
    /// centered.
    /// </summary>
    private Vector2 extraOffset;

    readonly SubjectPosition subjectPosition = new SubjectPosition();

    Camera CurrentCamera { get { return currentCanvas.worldCamera; } }

    void Awake()
    {
        currentCanvas = GetComponentInParent<Canvas>();
        Container = transform.parent.GetComponent<RectTransform>();
        Item = GetComponent<RectTransform>();
        if (Tab != null)
            TabContainer = Tab.parent.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Yielding 0 waits one frame, so DetectSize runs a frame after Awake rather than during it.
    /// </summary>
    IEnumerator Start()
    {
        yield return 0;
        DetectSize();
    }

    void LateUpdate()
    {
        if (Subject != null && DetectSubjectOnUpdate)
            DetectSize();
        Refresh();
    }

    public void Refresh()
    {
        if (Subject != null)
            UpdatePosition();
        else
            SetCenteredPosition();
    }

    void SetCenteredPosition()
    {
        Item.anchoredPosition = Vector2.zero + Offset + extraOffset;
        if (Tab != null)
            Tab.anchoredPosition = Vector2.one * 99999f;
    }

    public void SetSubject(GameObject subject, Vector2 offset = default)
    {
        Subject = subject;
        extraOffset = offset;
        DetectSize();
    }

    public void UpdatePosition()
    {
        var sizeBaloon = Item.sizeDelta;
        var sizeTab = Tab != null ? Tab.sizeDelta : Vector2.zero;

        // This local is a screen-space point and hides the subjectPosition field for the rest of
        // the method.
        var subjectPosition = GetSubjectPosition(out Positions verticalPosition, out Positions horizontalPosition);
        var position = GetScreenInUI(subjectPosition, Container) + Offset + extraOffset;

        // The balloon's centre is pushed away from the anchor by the tab height plus half the
        // balloon height. For example, with a balloon 100 high and a tab 20 high, the centre moves
        // 70 up, which leaves exactly the tab's height between the anchor and the balloon edge.
        Item.anchoredPosition = position + (verticalPosition == Positions.Up ? Vector2.up : Vector2.down) * (sizeTab.y + sizeBaloon.y * 0.5f);

        // The margin keeps room for the tab on the anchor side. Below the subject it lowers the
        // highest allowed y by the tab height, and above it raises the lowest allowed y.
        var clampMargin = default(Rect);
        if (verticalPosition == Positions.Down)
            clampMargin.max = new Vector2(0, sizeTab.y);
        else
            clampMargin.min = new Vector2(0, -sizeTab.y);
        ClampRectInAncestor(Item, Container, clampMargin);

        if(Tab != null)
        {
            // The tab is placed at the anchor in the balloon's local space and then clamped inside
            // its own parent, so it stays inside even when the balloon has been pushed away from
            // the subject.
            Tab.anchoredPosition = GetScreenInUI(subjectPosition, Item);
            ClampRectInAncestor(Tab, TabContainer, new Rect());

            if (verticalPosition == Positions.Up)
                Tab.anchoredPosition += sizeTab.y * Vector2.down;

            // The flip is updated only when the tab has moved at least FlickerTolerance along x
            // since the last update. x is mirrored when the anchor is on the left, and y is
            // mirrored when the balloon is below.
            if (Mathf.Abs(prevTabPosition.x - Tab.anchoredPosition.x) >= FlickerTolerance)
            {
                prevTabPosition = Tab.anchoredPosition;
                if (verticalPosition == Positions.Up)
                    Tab.localScale = new Vector3(horizontalPosition == Positions.Left ? -1 : 1, 1, 1);
                else
                    Tab.localScale = new Vector3(horizontalPosition == Positions.Left ? -1 : 1, -1, 1);
            }
        }
    }

    void DetectSize()
    {
        prevTabPosition = new Vector2(float.PositiveInfinity, float.PositiveInfinity); // just set to something unlikely so it refresh to proper value
        if (DetectSubjectSize && Subject != null)
        {
            subjectPosition.Update(Subject);
        }
        else
        {
            subjectPosition.Update(null);
        }
    }

    private Vector2 GetScreenInUI(Vector3 screenPosition, RectTransform rectTransform)
    {
        Vector2 result;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPosition, CurrentCamera, out result);
        return result;
    }

    /// <summary>
    /// Clamps localPosition so that target's rect stays inside ancestor's rect, shrunk by margin;
    /// scale is ignored. Both calls here pass the target's direct parent, which is the space
    /// localPosition is measured in. Example: ancestor min x -500 and target rect min x -50 give
    /// difMin.x = -450, so x can't go below -450.
    /// </summary>
    public static void ClampRectInAncestor(RectTransform target, RectTransform ancestor, Rect margin)
    {
        var position = target.localPosition;
        var difMin = (Vector3)(ancestor.rect.min - target.rect.min - margin.min);
        var difMax = (Vector3)(ancestor.rect.max - target.rect.max - margin.max);
        position.x = Mathf.Clamp(target.localPosition.x, difMin.x, difMax.x);
        position.y = Mathf.Clamp(target.localPosition.y, difMin.y, difMax.y);
        target.localPosition = position;
    }

    /// <summary>
    /// Horizontal side: the upper point's distance from the left edge is compared with its distance
    /// from the right edge, shifted by MiddleScreenReference. With width 1000 and a reference of
    /// 0.5, x 300 gives 300 &lt; 700, so Left. With a reference of 0.3, both distances become 500
    /// and the result is Right. Vertically, Up wins only when there is strictly more room above the
    /// upper point than below the lower point.
    /// </summary>
    Vector2 GetSubjectPosition(out Positions verticalPosition, out Positions horizontalPosition)
    {
        Vector3 upperPosition = Camera.main.WorldToScreenPoint(Subject.transform.position + subjectPosition.Upper);
        Vector3 lowerPosition = Camera.main.WorldToScreenPoint(Subject.transform.position + subjectPosition.Lower);

        float percMid = (0.5f - MiddleScreenReference.x) * Screen.width;
        float alignmentLeft = upperPosition.x + percMid;
        float alignmentRight = Screen.width - upperPosition.x - percMid;
        horizontalPosition = alignmentLeft < alignmentRight ? Positions.Left : Positions.Right;

        if (!AllowFootAlignment)
        {
            verticalPosition = Positions.Up;
            return upperPosition;
        }

        float percMidV = (0.5f - MiddleScreenReference.y) * Screen.height;
        float fromTop = Screen.height - upperPosition.y - percMidV;
        float fromBottom = lowerPosition.y + percMidV;

        if (fromTop > fromBottom)
        {
            verticalPosition = Positions.Up;
            return upperPosition;
        }

        verticalPosition = Positions.Down;
        return lowerPosition;
    }
}
