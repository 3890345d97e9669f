using System;
using UnityEngine;

/// <summary>The achievements' notification icons.</summary>
public static class AchievementsBuilder
{
    /// <summary>A notice icon and its name.</summary>
    [Serializable]
    public class IconNames
    {
        public string name;
        public Sprite sprite;
    }
}
