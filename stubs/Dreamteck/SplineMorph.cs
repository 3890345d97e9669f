// Stand-in for Dreamteck Splines' SplineMorph (outside code, not rebuilt): keeps the weight of each morph channel; no spline is reshaped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>Blends a spline between morph channels by weight.</summary>
    public class SplineMorph : MonoBehaviour
    {
        /// <summary>One morph state and its weight.</summary>
        [Serializable]
        public class Channel
        {
            public float percent;
        }

        [SerializeField] List<Channel> channels = new List<Channel>();

        public int GetChannelCount() => channels.Count;

        public void SetWeight(int index, float weight) => channels[index].percent = Mathf.Clamp01(weight);
    }
}
