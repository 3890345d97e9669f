using UnityEngine;

/// <summary>
/// Cubic Bezier curves joined end to end, in world space (an object placed on its own spline
/// moves along it): 3n+1 points, curve k running from point 3k to point 3k+3.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    [SerializeField] protected Vector3[] points =
    {
        new Vector3(1f, 0f, 0f),
        new Vector3(2f, 0f, 0f),
        new Vector3(3f, 0f, 0f),
        new Vector3(4f, 0f, 0f)
    };

    public int CurveCount => (points.Length - 1) / 3;

    /// <summary>The world point at t, 0 the start and 1 the end of the whole spline.</summary>
    public Vector3 GetPoint(float t)
    {
        int i;
        if (t >= 1f)
        {
            t = 1f;
            i = points.Length - 4;
        }
        else
        {
            t = Mathf.Clamp01(t) * CurveCount;
            i = (int)t;
            t -= i;
            i *= 3;
        }
        return Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t);
    }
}
