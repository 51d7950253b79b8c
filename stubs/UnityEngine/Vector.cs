// Stand-in for UnityEngine's Vector2/Vector3/Vector4 value types (headless engine replacement).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        private const float kEpsilon = 0.00001f;
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 left { get { return new Vector2(-1f, 0f); } }
        public static Vector2 right { get { return new Vector2(1f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public Vector2 normalized { get { float m = magnitude; return m > kEpsilon ? new Vector2(x / m, y / m) : zero; } }

        // Like Unity: t is clamped to [0, 1].
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

        // Like Unity: equal when the difference is shorter than kEpsilon.
        public static bool operator ==(Vector2 lhs, Vector2 rhs)
        {
            float dx = lhs.x - rhs.x, dy = lhs.y - rhs.y;
            return dx * dx + dy * dy < kEpsilon * kEpsilon;
        }
        public static bool operator !=(Vector2 lhs, Vector2 rhs) { return !(lhs == rhs); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

        public override bool Equals(object other) { return other is Vector2 o && x == o.x && y == o.y; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
        }
    }

    /// <summary>
    /// Unlike Unity, this Vector3 declares no == or != operator (Unity's compare the two vectors
    /// within kEpsilon). It also overrides neither Equals nor GetHashCode, so Equals and hashing
    /// are the runtime's default for structs rather than Unity's own field-by-field versions.
    /// </summary>
    public struct Vector3
    {
        private const float kEpsilon = 0.00001f;
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > kEpsilon ? new Vector3(x / m, y / m, z / m) : zero; } }

        // Like Unity: t is clamped to [0, 1].
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        // Like Unity: t is clamped to [0, 1]; the direction is rotated spherically and the
        // magnitude is interpolated linearly.
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            float aMag = a.magnitude, bMag = b.magnitude;
            Vector3 lerped = Lerp(a, b, t);
            if (aMag < kEpsilon || bMag < kEpsilon) return lerped;
            float dot = (a.x * b.x + a.y * b.y + a.z * b.z) / (aMag * bMag);
            if (dot > 1f - kEpsilon) return lerped;
            Vector3 from = new Vector3(a.x / aMag, a.y / aMag, a.z / aMag), axis;
            float angle;
            if (dot < -1f + kEpsilon)
            {
                // Opposite directions: rotate by pi*t about any axis orthogonal to a.
                if (Math.Abs(from.z) > 0.70710678f)
                {
                    float k = 1f / (float)Math.Sqrt(from.y * from.y + from.z * from.z);
                    axis = new Vector3(0f, -from.z * k, from.y * k);
                }
                else
                {
                    float k = 1f / (float)Math.Sqrt(from.x * from.x + from.y * from.y);
                    axis = new Vector3(-from.y * k, from.x * k, 0f);
                }
                angle = (float)Math.PI * t;
            }
            else
            {
                axis = new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x).normalized;
                angle = (float)Math.Acos(dot) * t;
            }
            // Rodrigues' rotation of 'from' about the unit 'axis' by 'angle'.
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            float kd = axis.x * from.x + axis.y * from.y + axis.z * from.z;
            Vector3 kx = new Vector3(axis.y * from.z - axis.z * from.y, axis.z * from.x - axis.x * from.z, axis.x * from.y - axis.y * from.x);
            Vector3 rotated = from * c + kx * s + axis * (kd * (1f - c));
            return rotated * (aMag + (bMag - aMag) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    /// <summary>
    /// Unlike Unity's Vector4, this stub has no arithmetic or == operators and no Equals or
    /// GetHashCode overrides, so only construction, the four fields and ToString behave like the
    /// engine type.
    /// </summary>
    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
