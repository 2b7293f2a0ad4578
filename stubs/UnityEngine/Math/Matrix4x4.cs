// Stand-in for UnityEngine's Matrix4x4 (Unity engine is not part of this project): a 4x4 transform matrix
// (mRC is row R, column C; points are column vectors).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        /// <summary>
        /// The flat index is row * 4 + column and only that sum is checked against 0 to 15, so an
        /// out-of-range pair such as (0, 5) reads or writes m11 here; Unity's flat index is row +
        /// column * 4, which would throw for (0, 5), so such pairs reach different elements or
        /// errors in the two.
        /// </summary>
        public float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                    case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                    case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                    case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
                    case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
                    case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
                    case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        /// <summary>Scale first, then rotate, then move.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 right = q * new Vector3(s.x, 0f, 0f);
            Vector3 up = q * new Vector3(0f, s.y, 0f);
            Vector3 fwd = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = right.x; m.m01 = up.x; m.m02 = fwd.x; m.m03 = pos.x;
            m.m10 = right.y; m.m11 = up.y; m.m12 = fwd.y; m.m13 = pos.y;
            m.m20 = right.z; m.m21 = up.z; m.m22 = fwd.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        /// <summary>The inverse matrix; a matrix that cannot be inverted gives all zeros.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                double[] a = new double[16];
                for (int i = 0; i < 16; i++) a[i] = this[i / 4, i % 4];
                double[] inv = new double[16];
                for (int i = 0; i < 4; i++) inv[i * 5] = 1.0;
                // Gauss-Jordan elimination with partial pivoting.
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < 4; r++)
                        if (Math.Abs(a[r * 4 + col]) > Math.Abs(a[pivot * 4 + col])) pivot = r;
                    if (Math.Abs(a[pivot * 4 + col]) < 1e-12) return new Matrix4x4();
                    if (pivot != col)
                    {
                        for (int c = 0; c < 4; c++)
                        {
                            double t = a[col * 4 + c]; a[col * 4 + c] = a[pivot * 4 + c]; a[pivot * 4 + c] = t;
                            t = inv[col * 4 + c]; inv[col * 4 + c] = inv[pivot * 4 + c]; inv[pivot * 4 + c] = t;
                        }
                    }
                    double d = a[col * 4 + col];
                    for (int c = 0; c < 4; c++)
                    {
                        a[col * 4 + c] /= d;
                        inv[col * 4 + c] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == col) continue;
                        double f = a[r * 4 + col];
                        if (f == 0.0) continue;
                        for (int c = 0; c < 4; c++)
                        {
                            a[r * 4 + c] -= f * a[col * 4 + c];
                            inv[r * 4 + c] -= f * inv[col * 4 + c];
                        }
                    }
                }
                Matrix4x4 m = new Matrix4x4();
                for (int i = 0; i < 16; i++) m[i / 4, i % 4] = (float)inv[i];
                return m;
            }
        }

        /// <summary>The transform rhs followed by lhs.</summary>
        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    m[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
                }
            }
            return m;
        }

        /// <summary>Transforms a point by the rotation, scale and translation parts (no projection).</summary>
        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
                if (!this[i / 4, i % 4].Equals(other[i / 4, i % 4])) return false;
            return true;
        }

        public override bool Equals(object other) { return other is Matrix4x4 m && Equals(m); }

        public override int GetHashCode()
        {
            int h = 17;
            for (int i = 0; i < 16; i++) h = h * 31 + this[i / 4, i % 4].GetHashCode();
            return h;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
                m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
        }
    }
}
