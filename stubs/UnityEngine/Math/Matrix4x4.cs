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

        /// <summary>
        /// Only access by row and column is given here; Unity also indexes the sixteen elements by
        /// a single int in column order, and has identity, inverse and matrix products, which this
        /// stub has none of.
        /// </summary>
        public float this[int row, int column]
        {
            get { return Unsafe.Add(ref m00, Index(row, column)); }
            set { Unsafe.Add(ref m00, Index(row, column)) = value; }
        }

        private static int Index(int row, int column)
        {
            return row >= 0 && row < 4 && column >= 0 && column < 4 ? row + column * 4 : throw new IndexOutOfRangeException("Invalid matrix index!");
        }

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
    }
}
