/*
 * Enumerates the tutorial presentation options: voice moods, spotlight shapes, display phases and
 * tutorial kinds.
 */
using DG.Tweening;
using Game.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI
{
    /// <summary>
    /// The values are explicit, so reordering the members leaves stored numbers unchanged.
    /// </summary>
    public enum MoodVoices
    {
        Normal1 = 0,
        Normal2 = 1,
        Sad = 2,
        Surprised = 3,
        Angry = 4,
        Question = 5,
        Exclamation = 6,
        Silent = 7,
        Happy = 8,
    }

    /// <summary>
    /// Rectangle aliases Rect, so either name gives the same value.
    /// </summary>
    public enum SpotlightShape
    {
        Circle,
        Rect,
        Rectangle = Rect,
    }

    public enum TutorialStatus
    {
        None,
        Waiting,
        Appear,
        Disappear,
    }

    public enum TutorialTypes
    {
        FocusArea,
        BlackText,
        Box,
        Dialogue,
    }
}  // namespace Game.UI
