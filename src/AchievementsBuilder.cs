using System;
using UnityEngine;

/// <summary>The achievements' notification icons.</summary>
public static class AchievementsBuilder
{
    /// <summary>An icon by the name of the notice it goes with.</summary>
    [Serializable]
    public class IconNames
    {
        public string name;
        public Sprite sprite;
    }
}
