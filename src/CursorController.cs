using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The joypad's virtual cursor, in screen pixels: the stick moves it, and when the stick rests it is pulled to the
/// nearest attraction point close by. Out of joypad mode it stays on the mouse.
/// </summary>
public class CursorController
{
    const float AttractionRadius = 0.15f;

    readonly Dictionary<Transform, Vector3> points = new Dictionary<Transform, Vector3>();

    /// <summary>Screen heights per second with the stick fully pushed.</summary>
    public float CursorSpeed { get; set; } = 1f;

    public Vector3 Position { get; private set; }

    internal void Register(Transform target, Vector3 offset) => points[target] = offset;

    internal void Unregister(Transform target) => points.Remove(target);

    internal void Update(bool joypad, Vector2 direction, Vector3 mouse)
    {
        if (!joypad)
        {
            Position = mouse;
            return;
        }
        float step = CursorSpeed * Screen.height * Time.unscaledDeltaTime;
        Vector2 position = (Vector2)Position + direction * step;
        var camera = Camera.main;
        if (direction == Vector2.zero && camera != null)
        {
            var near = points.Where(p => p.Key != null)
                .Select(p => (Vector2)camera.WorldToScreenPoint(p.Key.position + p.Value))
                .Where(p => Vector2.Distance(p, position) < AttractionRadius * Screen.height)
                .OrderBy(p => Vector2.Distance(p, position))
                .ToList();
            if (near.Count > 0)
            {
                position = Vector2.MoveTowards(position, near[0], step);
            }
        }
        Position = new Vector3(Mathf.Clamp(position.x, 0, Screen.width), Mathf.Clamp(position.y, 0, Screen.height), 0);
    }
}

/// <summary>The hidden object that brings IControl up to date each frame.</summary>
internal class IControlUpdater : MonoBehaviour
{
    void Update() => global::IControl.Refresh();
}
