// Stand-in for UnityEngine's AnimationCurve and Keyframe (engine, not rebuilt): keyed curve with Hermite interpolation.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>One key of a curve: time, value and the slopes on either side.</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        /// <summary>
        /// Only time, value and the two tangents are kept; Unity's Keyframe also carries in and out
        /// weights and a weighted mode, which this stub has no fields for.
        /// </summary>
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>Curve through keys; held flat before the first and after the last key.</summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        }

        public int length => m_Keys.Length;
        public Keyframe this[int index] => m_Keys[index];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeStart == timeEnd ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Before the first key and after the last one, this stub always holds the end value; Unity
        /// does that only under its default clamp wrap modes, and this stub has no pre or post wrap
        /// mode to loop or ping-pong.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            int i = 1;
            while (i < m_Keys.Length && m_Keys[i].time < time)
            {
                i++;
            }
            if (i == m_Keys.Length)
            {
                return m_Keys[i - 1].value;
            }
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent) || dt <= 0f)
            {
                return dt <= 0f ? b.value : a.value;
            }
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }
}
