/*
 * Provides balloon anchor offsets that are set by hand as draggable points in the inspector.
 * SubjectPosition prefers these over size detection and adds them to the subject's position.
 */
using Game.UI;
using System;
using UnityEngine;

public class ManualBalloonPosition: MonoBehaviour, IBalloonPosition
{
    [Serializable]
    public class TextPosition
    {
        [DraggablePoint(DraggablePoint.Refs.WorldSpace)]
        public Vector2 UpperPosition;
        [DraggablePoint(DraggablePoint.Refs.WorldSpace)]
        public Vector2 LowerPosition;
    }

    public TextPosition MessageTextPosition;

    /// <summary>
    /// These are Vector2, so the z offset is always zero.
    /// </summary>
    public Vector2 BalloonUpperPosition => MessageTextPosition.UpperPosition;
    public Vector2 BalloonLowerPosition => MessageTextPosition.LowerPosition;
}
