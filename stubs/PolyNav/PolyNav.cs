// Stand-in for the PolyNav 2D navigation asset (outside code, not rebuilt): the agent walks straight to its goal over the frames at maxSpeed; the map is one walkable polygon.
using System;
using UnityEngine;

/// <summary>The queries a navigation map answers.</summary>
public interface IPolyNav
{
    bool PointIsValid(Vector2 point);

    Vector2 GetCloserEdgePoint(Vector2 point);
}

/// <summary>The walkable area: one polygon in world space (none: everywhere).</summary>
public class PolyNav2D : MonoBehaviour, IPolyNav
{
    public Vector2[] points = new Vector2[0];

    public bool PointIsValid(Vector2 point)
    {
        if (points.Length < 3)
        {
            return true;
        }
        bool inside = false;
        for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
        {
            Vector2 a = points[i], b = points[j];
            if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    public Vector2 GetCloserEdgePoint(Vector2 point)
    {
        Vector2 best = point;
        float bestDistance = float.MaxValue;
        for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
        {
            Vector2 a = points[j], edge = points[i] - a;
            float t = edge.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(point - a, edge) / edge.sqrMagnitude) : 0;
            Vector2 candidate = a + edge * t;
            float distance = (candidate - point).sqrMagnitude;
            if (distance < bestDistance)
            {
                best = candidate;
                bestDistance = distance;
            }
        }
        return best;
    }
}

/// <summary>A character that walks to a destination.</summary>
public class PolyNavAgent : MonoBehaviour
{
    public PolyNav2D map;
    public float maxSpeed = 3.5f;
    public float stoppingDistance = 0.1f;
    [NonSerialized] Action<bool> reachedCallback;

    public event Action OnNavigationStarted;
    public event Action OnDestinationReached;

    public bool hasPath { get; private set; }

    public Vector2 primeGoal { get; private set; }

    public Vector2 movingDirection { get; private set; }

    public float currentSpeed { get; private set; }

    public float remainingDistance => hasPath ? Vector2.Distance(transform.position, primeGoal) : 0f;

    public IPolyNav polyNav => map != null ? map : (map = FindObjectOfType<PolyNav2D>());

    /// <summary>Starts walking to goal (an off-map goal moves to the map's nearest edge); callback gets true on arrival, false if stopped.</summary>
    public bool SetDestination(Vector2 goal, Action<bool> callback = null)
    {
        if (polyNav != null && !polyNav.PointIsValid(goal))
        {
            goal = polyNav.GetCloserEdgePoint(goal);
        }
        reachedCallback = callback;
        primeGoal = goal;
        if (Vector2.Distance(transform.position, goal) <= stoppingDistance)
        {
            Arrive();
            return true;
        }
        hasPath = true;
        OnNavigationStarted?.Invoke();
        return true;
    }

    public void Stop()
    {
        var callback = reachedCallback;
        reachedCallback = null;
        hasPath = false;
        currentSpeed = 0f;
        movingDirection = Vector2.zero;
        callback?.Invoke(false);
    }

    void Arrive()
    {
        var callback = reachedCallback;
        reachedCallback = null;
        hasPath = false;
        currentSpeed = 0f;
        movingDirection = Vector2.zero;
        callback?.Invoke(true);
        OnDestinationReached?.Invoke();
    }

    void Update()
    {
        if (!hasPath)
        {
            return;
        }
        Vector2 position = transform.position;
        Vector2 toGoal = primeGoal - position;
        float distance = toGoal.magnitude;
        if (distance <= stoppingDistance)
        {
            Arrive();
            return;
        }
        // This stub moves at full maxSpeed from the first frame until arrival, in a straight line,
        // with no easing. PolyNav's agent follows a path computed around obstacles and uses its
        // force and slowing settings to speed up and slow down near the goal.
        float step = maxSpeed * Time.deltaTime;
        movingDirection = toGoal / distance;
        currentSpeed = maxSpeed;
        position = step >= distance ? primeGoal : position + movingDirection * step;
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        if (Vector2.Distance(position, primeGoal) <= stoppingDistance)
        {
            Arrive();
        }
    }
}
