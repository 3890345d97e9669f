// Stand-in for UnityEngine's Quaternion (engine, not rebuilt): rotations with Unity's Euler order (Z, then X, then Y).
using System;

namespace UnityEngine
{
    /// <summary>Rotation as a unit quaternion.</summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 1e-6f;
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// Unity's Quaternion also has Slerp, Lerp, LookRotation, Angle, RotateTowards and
        /// normalized; this stub has none of them.
        /// </summary>
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>Angles in degrees, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double m10 = 2.0 * (qx * qy + qw * qz), m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
                double cosX = Math.Sqrt(m10 * m10 + m11 * m11);
                double ax = Math.Atan2(-2.0 * (qy * qz - qw * qx), cosX), ay, az;
                if (cosX > 1e-6)
                {
                    ay = Math.Atan2(2.0 * (qx * qz + qw * qy), 1.0 - 2.0 * (qx * qx + qy * qy));
                    az = Math.Atan2(m10, m11);
                }
                else
                {
                    ay = Math.Atan2(-2.0 * (qx * qz - qw * qy), 1.0 - 2.0 * (qy * qy + qz * qz));
                    az = 0.0;
                }
                return new Vector3(WrapDegrees(ax), WrapDegrees(ay), WrapDegrees(az));
            }
            set { this = Euler(value); }
        }

        private static float WrapDegrees(double radians)
        {
            double d = radians * (180.0 / Math.PI) % 360.0;
            float f = (float)(d < 0.0 ? d + 360.0 : d) + 0f;
            return f >= 360f ? 0f : f;
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * (Math.PI / 360.0);
            Vector3 n = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(n.x, n.y, n.z, (float)Math.Cos(half));
        }

        /// <summary>Shortest rotation taking direction from onto direction to.</summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 a = fromDirection.normalized, b = toDirection.normalized;
            float d = Vector3.Dot(a, b);
            if (a == Vector3.zero || b == Vector3.zero)
            {
                return identity;
            }
            if (d < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, a);
                return AngleAxis(180f, axis.sqrMagnitude > 1e-6f ? axis : Vector3.Cross(Vector3.up, a));
            }
            Vector3 c = Vector3.Cross(a, b);
            float s = (float)Math.Sqrt(2f * (1f + d));
            return new Quaternion(c.x / s, c.y / s, c.z / s, s / 2f);
        }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 1f - kEpsilon; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
        public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString() { return Mathf.Format("F5", x, y, z, w); }
    }
}
