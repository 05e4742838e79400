using System;

namespace Cricket.Utility.Maths
{
    /// <summary>
    /// Three float components plus a fourth, W, which callers use as a homogeneous coordinate,
    /// a plane distance, a light range or a step counter. Add, Sub, Multiply and Normalize return
    /// new vectors and leave this one unchanged; only the component setters mutate.
    /// </summary>
    public class Vector3D
    {
        private float x;
        private float y;
        private float z;
        private float w;

        public Vector3D()
        {
        }

        public Vector3D(Vector3D v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
            w = v.w;
        }

        /// <summary>
        /// Takes X, Y, Z and, when the array has a fourth element, W.
        /// </summary>
        public Vector3D(float[] v)
        {
            x = v[0];
            y = v[1];
            z = v[2];
            if (v.Length > 3)
                w = v[3];
        }

        public Vector3D(float newX, float newY)
        {
            x = newX;
            y = newY;
        }

        public Vector3D(float newX, float newY, float newZ)
        {
            x = newX;
            y = newY;
            z = newZ;
        }

        public Vector3D(double newX, double newY, double newZ, double newW)
        {
            x = (float)newX;
            y = (float)newY;
            z = (float)newZ;
            w = (float)newW;
        }

        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public float Z { get { return z; } set { z = value; } }
        public float W { get { return w; } set { w = value; } }

        /// <summary>
        /// A new zero vector on every read, so callers may change it freely.
        /// </summary>
        public static Vector3D Zero { get { return new Vector3D(0, 0, 0); } }

        public Vector3D Copy()
        {
            return new Vector3D(this);
        }

        /// <summary>
        /// Component-wise sum of X, Y and Z; W is kept from this vector.
        /// </summary>
        public Vector3D Add(Vector3D v)
        {
            return new Vector3D(x + v.x, y + v.y, z + v.z, w);
        }

        /// <summary>
        /// Adds the same amount to each of X, Y and Z; W is kept.
        /// </summary>
        public Vector3D Add(float s)
        {
            return new Vector3D(x + s, y + s, z + s, w);
        }

        /// <summary>
        /// Component-wise difference of X, Y and Z; W is kept from this vector.
        /// </summary>
        public Vector3D Sub(Vector3D v)
        {
            return new Vector3D(x - v.x, y - v.y, z - v.z, w);
        }

        /// <summary>
        /// Scales X, Y and Z; W is kept.
        /// </summary>
        public Vector3D Multiply(float s)
        {
            return new Vector3D(x * s, y * s, z * s, w);
        }

        /// <summary>
        /// Scales each axis by the matching component of v, as in (x * v.X, y * v.Y, z * v.Z);
        /// W is kept.
        /// </summary>
        public Vector3D Multiply(Vector3D v)
        {
            return new Vector3D(x * v.x, y * v.y, z * v.z, w);
        }

        /// <summary>
        /// Multiplies (X, Y, Z, W) by a 4x4 matrix stored column-major, as OpenGL returns it, so
        /// m[12], m[13], m[14] are the translation and only count when W is not zero.
        /// </summary>
        public Vector3D Multiply(float[] m)
        {
            return new Vector3D(
                m[0] * x + m[4] * y + m[8] * z + m[12] * w,
                m[1] * x + m[5] * y + m[9] * z + m[13] * w,
                m[2] * x + m[6] * y + m[10] * z + m[14] * w,
                m[3] * x + m[7] * y + m[11] * z + m[15] * w);
        }

        /// <summary>
        /// Double-matrix counterpart of Multiply(float[]).
        /// </summary>
        public Vector3D Multiply(double[] m)
        {
            return new Vector3D(
                m[0] * x + m[4] * y + m[8] * z + m[12] * w,
                m[1] * x + m[5] * y + m[9] * z + m[13] * w,
                m[2] * x + m[6] * y + m[10] * z + m[14] * w,
                m[3] * x + m[7] * y + m[11] * z + m[15] * w);
        }

        /// <summary>
        /// Length of (X, Y, Z); W is not part of it.
        /// </summary>
        public float Length()
        {
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }

        /// <summary>
        /// Divides all four components by the length of (X, Y, Z), so a plane (normal, distance)
        /// keeps Dot + W as a true distance. A zero-length vector comes back as a zero copy.
        /// </summary>
        public Vector3D Normalize()
        {
            float length = Length();
            if (length == 0)
                return new Vector3D(0, 0, 0, w);
            return new Vector3D(x / length, y / length, z / length, w / length);
        }

        /// <summary>
        /// True when X, Y and Z each differ by no more than Constants.EPSILON.
        /// </summary>
        public bool IsSame(Vector3D v)
        {
            return Math.Abs(x - v.x) <= Constants.EPSILON
                && Math.Abs(y - v.y) <= Constants.EPSILON
                && Math.Abs(z - v.z) <= Constants.EPSILON;
        }

        public static float Dot(Vector3D a, Vector3D b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vector3D Cross(Vector3D a, Vector3D b)
        {
            return new Vector3D(
                a.y * b.z - a.z * b.y,
                a.z * b.x - a.x * b.z,
                a.x * b.y - a.y * b.x);
        }
    }
}
