// Stand-in for UnityEngine's Matrix4x4 (engine, not rebuilt): column-major 4x4 transform matrix.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>4x4 matrix; element mRC is row R, column C; fields laid out column by column.</summary>
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 zero => new Matrix4x4();

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        public float this[int row, int column]
        {
            get { return Unsafe.Add(ref m00, Index(row, column)); }
            set { Unsafe.Add(ref m00, Index(row, column)) = value; }
        }

        private static int Index(int row, int column)
        {
            return row >= 0 && row < 4 && column >= 0 && column < 4 ? row + column * 4 : throw new IndexOutOfRangeException("Invalid matrix index!");
        }

        public Vector4 GetColumn(int i) { return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]); }

        public void SetColumn(int i, Vector4 c)
        {
            this[0, i] = c.x;
            this[1, i] = c.y;
            this[2, i] = c.z;
            this[3, i] = c.w;
        }

        /// <summary>Translation times rotation times scale.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = new Matrix4x4();
            m.SetColumn(0, (Vector4)(q * Vector3.right * s.x));
            m.SetColumn(1, (Vector4)(q * Vector3.up * s.y));
            m.SetColumn(2, (Vector4)(q * Vector3.forward * s.z));
            m.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1f));
            return m;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            return MultiplyPoint3x4(p) / w;
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
                }
            }
            return m;
        }
    }
}
