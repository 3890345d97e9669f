using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Places the camera each frame at Position plus SubjectCurrentOffset (the offset that shakes
/// move); Position follows the subject when one is set. A frame in which something else has moved
/// the transform (a shake of its position) leaves it where that put it.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public static CameraFollow Instance { get; private set; }

    [SerializeField] protected Transform subject;
    [SerializeField] protected float followSpeed = 5f;
    [SerializeField] protected float moveTime = 1f;

    public Vector3 Position { get; set; }
    public Vector3 SubjectCurrentOffset { get; set; }

    Vector3 placed;

    void Awake()
    {
        Instance = this;
        placed = Position = transform.position;
    }

    void LateUpdate()
    {
        if (subject != null)
        {
            var target = new Vector3(subject.position.x, subject.position.y, Position.z);
            Position = Vector3.Lerp(Position, target, Mathf.Clamp01(followSpeed * Time.deltaTime));
        }
        if (transform.position == placed)
        {
            transform.position = Position + SubjectCurrentOffset;
        }
        placed = transform.position;
    }

    /// <summary>Moves the camera to a point over moveTime, without a subject to follow.</summary>
    public IEnumerator MoveTo(Vector3 position)
    {
        subject = null;
        yield return DOTween.To(() => Position, value => Position = value, position, moveTime).SetEase(Ease.InOutQuad).WaitForCompletion();
    }
}
