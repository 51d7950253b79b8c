// Stand-in for UnityEngine's Quaternion rotation value type (headless engine replacement).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Builds rotations from Euler angles in degrees through half-angle sines and cosines, and
    /// prints all four components to one decimal in the invariant culture.
    /// </summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Like Unity: angles in degrees, applied Z first, then X, then Y (q = qY * qX * qZ).
        public static Quaternion Euler(float x, float y, float z)
        {
            const float halfDegToRad = (float)(Math.PI / 360.0);
            float sx = (float)Math.Sin(x * halfDegToRad), cx = (float)Math.Cos(x * halfDegToRad);
            float sy = (float)Math.Sin(y * halfDegToRad), cy = (float)Math.Cos(y * halfDegToRad);
            float sz = (float)Math.Sin(z * halfDegToRad), cz = (float)Math.Cos(z * halfDegToRad);
            return new Quaternion(
                cy * sx * cz + sy * cx * sz,
                sy * cx * cz - cy * sx * sz,
                cy * cx * sz - sy * sx * cz,
                cy * cx * cz + sy * sx * sz);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
