// Stands in for XNA Framework 3.1 (part): Matrix (row vectors, translation in M41..M43) and MathHelper.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only Identity, Z rotation, translation, scale, Multiply and Invert are given here. XNA's
    /// Matrix also has equality, transposition, view and projection builders and many more members.
    /// </summary>
    [Serializable]
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); } }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c;
            return m;
        }

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x; m.M42 = y; m.M43 = z;
            return m;
        }

        public static Matrix CreateTranslation(Vector3 position) { return CreateTranslation(position.X, position.Y, position.Z); }

        public static Matrix CreateScale(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M11 = x; m.M22 = y; m.M33 = z;
            return m;
        }

        public static Matrix CreateScale(float scale) { return CreateScale(scale, scale, scale); }

        public static Matrix Multiply(Matrix a, Matrix b)
        {
            Matrix r;
            r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
            r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
            r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
            r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return r;
        }

        public static Matrix operator *(Matrix a, Matrix b) { return Multiply(a, b); }

        public static Matrix Invert(Matrix m)
        {
            Matrix r;
            Invert(ref m, out r);
            return r;
        }

        public static void Invert(ref Matrix matrix, out Matrix result)
        {
            float[] a = { matrix.M11, matrix.M12, matrix.M13, matrix.M14, matrix.M21, matrix.M22, matrix.M23, matrix.M24,
                          matrix.M31, matrix.M32, matrix.M33, matrix.M34, matrix.M41, matrix.M42, matrix.M43, matrix.M44 };
            float[] inv = new float[16];
            // Adjugate by 2x2 sub-determinants of the top and bottom row pairs.
            float s0 = a[0] * a[5] - a[4] * a[1], s1 = a[0] * a[6] - a[4] * a[2], s2 = a[0] * a[7] - a[4] * a[3];
            float s3 = a[1] * a[6] - a[5] * a[2], s4 = a[1] * a[7] - a[5] * a[3], s5 = a[2] * a[7] - a[6] * a[3];
            float c5 = a[10] * a[15] - a[14] * a[11], c4 = a[9] * a[15] - a[13] * a[11], c3 = a[9] * a[14] - a[13] * a[10];
            float c2 = a[8] * a[15] - a[12] * a[11], c1 = a[8] * a[14] - a[12] * a[10], c0 = a[8] * a[13] - a[12] * a[9];
            float det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
            float d = 1f / det;
            inv[0] = (a[5] * c5 - a[6] * c4 + a[7] * c3) * d;
            inv[1] = (-a[1] * c5 + a[2] * c4 - a[3] * c3) * d;
            inv[2] = (a[13] * s5 - a[14] * s4 + a[15] * s3) * d;
            inv[3] = (-a[9] * s5 + a[10] * s4 - a[11] * s3) * d;
            inv[4] = (-a[4] * c5 + a[6] * c2 - a[7] * c1) * d;
            inv[5] = (a[0] * c5 - a[2] * c2 + a[3] * c1) * d;
            inv[6] = (-a[12] * s5 + a[14] * s2 - a[15] * s1) * d;
            inv[7] = (a[8] * s5 - a[10] * s2 + a[11] * s1) * d;
            inv[8] = (a[4] * c4 - a[5] * c2 + a[7] * c0) * d;
            inv[9] = (-a[0] * c4 + a[1] * c2 - a[3] * c0) * d;
            inv[10] = (a[12] * s4 - a[13] * s2 + a[15] * s0) * d;
            inv[11] = (-a[8] * s4 + a[9] * s2 - a[11] * s0) * d;
            inv[12] = (-a[4] * c3 + a[5] * c1 - a[6] * c0) * d;
            inv[13] = (a[0] * c3 - a[1] * c1 + a[2] * c0) * d;
            inv[14] = (-a[12] * s3 + a[13] * s1 - a[14] * s0) * d;
            inv[15] = (a[8] * s3 - a[9] * s1 + a[10] * s0) * d;
            result = new Matrix(inv[0], inv[1], inv[2], inv[3], inv[4], inv[5], inv[6], inv[7],
                                inv[8], inv[9], inv[10], inv[11], inv[12], inv[13], inv[14], inv[15]);
        }
    }

    /// <summary>
    /// Only the four pi constants, Clamp, Lerp and Hermite are given here. XNA's MathHelper also
    /// has ToRadians, ToDegrees, Min, Max, SmoothStep, Distance and others.
    /// </summary>
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);
        public const float PiOver2 = (float)(Math.PI / 2.0);
        public const float PiOver4 = (float)(Math.PI / 4.0);

        public static float Clamp(float value, float min, float max)
        {
            value = value > max ? max : value;
            return value < min ? min : value;
        }

        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }

        public static float Hermite(float value1, float tangent1, float value2, float tangent2, float amount)
        {
            float s = amount, s2 = s * s, s3 = s2 * s;
            return value1 * (2f * s3 - 3f * s2 + 1f) + tangent1 * (s3 - 2f * s2 + s)
                 + value2 * (3f * s2 - 2f * s3) + tangent2 * (s3 - s2);
        }
    }
}
