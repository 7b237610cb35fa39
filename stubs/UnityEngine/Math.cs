// Stand-in for Unity's maths and small value types (UnityEngine): Vector2, Vector3, Quaternion,
// Mathf, Random, Color, FontStyle, LayerMask and ForceMode, with real maths (Y up, angles in degrees).
using System;

namespace UnityEngine
{
    /// <summary>A 2D vector (input axes, saved positions).</summary>
    [Serializable]
    public struct Vector2
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Creates a vector from its components.</summary>
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>A 3D vector: positions, directions and Euler angles.</summary>
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component (up).</summary>
        public float y;

        /// <summary>Z component (forward).</summary>
        public float z;

        /// <summary>Creates a vector from its components.</summary>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>The vector (0, 0, 0).</summary>
        public static Vector3 zero => new Vector3(0, 0, 0);

        /// <summary>The vector (0, 1, 0).</summary>
        public static Vector3 up => new Vector3(0, 1, 0);

        /// <summary>Interpolates from <paramref name="a"/> to <paramref name="b"/>, t clamped to [0, 1].</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return a + (b - a) * t;
        }

        /// <summary>Component-wise sum.</summary>
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        /// <summary>Component-wise difference.</summary>
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        /// <summary>Scales the vector.</summary>
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        /// <summary>Exact component equality.</summary>
        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    /// <summary>A rotation as a unit quaternion.</summary>
    [Serializable]
    public struct Quaternion
    {
        /// <summary>Vector part, X.</summary>
        public float x;

        /// <summary>Vector part, Y.</summary>
        public float y;

        /// <summary>Vector part, Z.</summary>
        public float z;

        /// <summary>Scalar part.</summary>
        public float w;

        /// <summary>Creates a quaternion from its components.</summary>
        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>No rotation.</summary>
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// Rotation of z degrees around Z, then x around X, then y around Y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
        }

        /// <summary>Rotation from Euler angles in degrees (see <see cref="Euler(float, float, float)"/>).</summary>
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>Euler angles in degrees, each in [0, 360), as <see cref="Euler(float, float, float)"/> takes them.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
                double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
                // Rotation matrix entries of Ry * Rx * Rz; m12 = -sin(pitch).
                double m12 = 2 * (qy * qz - qw * qx);
                double pitch = Math.Asin(Math.Clamp(-m12, -1, 1));
                double yaw, roll;
                if (Math.Abs(m12) < 0.999999)
                {
                    yaw = Math.Atan2(2 * (qx * qz + qw * qy), 1 - 2 * (qx * qx + qy * qy));
                    roll = Math.Atan2(2 * (qx * qy + qw * qz), 1 - 2 * (qx * qx + qz * qz));
                }
                else
                {
                    // Looking straight up or down: yaw and roll share one axis, roll is taken as 0.
                    yaw = Math.Atan2(-2 * (qx * qz - qw * qy), 1 - 2 * (qy * qy + qz * qz));
                    roll = 0;
                }

                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }

        /// <summary>Applies <paramref name="b"/>, then <paramref name="a"/>.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>Rotates the vector.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + w t + q x t, with t = 2 (q x v)
            var t = new Vector3(2 * (q.y * v.z - q.z * v.y), 2 * (q.z * v.x - q.x * v.z), 2 * (q.x * v.y - q.y * v.x));
            return v + t * q.w + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
        }

        private static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360.0;
            var s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        private static float Degrees(double radians)
        {
            // Rounded to 1e-4 degree, below float quaternion precision, so 90 reads back as 90.
            return (float)(((Math.Round(radians * 180.0 / Math.PI, 4) % 360.0) + 360.0) % 360.0);
        }
    }

    /// <summary>Maths helpers.</summary>
    public static class Mathf
    {
        /// <summary>Absolute value.</summary>
        public static int Abs(int value) => Math.Abs(value);

        /// <summary>Nearest integer (halves to even).</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    /// <summary>The shared random number generator.</summary>
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Host-side: restarts the generator from <paramref name="seed"/> (repeatable runs).</summary>
        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>An integer in [min, max); min when the range is empty.</summary>
        public static int Range(int min, int max) => max > min ? generator.Next(min, max) : min;
    }

    /// <summary>An RGBA colour, components in [0, 1].</summary>
    [Serializable]
    public struct Color
    {
        /// <summary>Red, green, blue and alpha.</summary>
        public float r, g, b, a;

        /// <summary>Creates a colour from its components.</summary>
        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>Opaque red.</summary>
        public static Color red => new Color(1, 0, 0);

        /// <summary>Opaque white.</summary>
        public static Color white => new Color(1, 1, 1);
    }

    /// <summary>Text font style.</summary>
    public enum FontStyle
    {
        /// <summary>Regular text.</summary>
        Normal,

        /// <summary>Bold text.</summary>
        Bold
    }

    /// <summary>A set of layers as a bit mask (bit n is layer n).</summary>
    [Serializable]
    public struct LayerMask
    {
        /// <summary>The mask bits.</summary>
        public int value;
    }

    /// <summary>How a force applied to a rigid body is taken.</summary>
    public enum ForceMode
    {
        /// <summary>Continuous force, using mass.</summary>
        Force = 0,

        /// <summary>Instant change of momentum, using mass.</summary>
        Impulse = 1,

        /// <summary>Continuous acceleration, ignoring mass.</summary>
        Acceleration = 5
    }
}
