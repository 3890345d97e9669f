// Stand-in for UnityEngine.Audio's mixer (engine, not rebuilt): nothing is mixed; exposed parameter values are stored and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset holding exposed float parameters.</summary>
    public class AudioMixer : Object
    {
        [NonSerialized] readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        /// <summary>The stored value; false when the parameter was never set.</summary>
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    /// <summary>A group of a mixer that sources play into.</summary>
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
