// Stands in for the Unity engine's math types (UnityEngine): only what the scripts and the host's
// part use.
using System;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public override string ToString() => $"({x:F3}, {y:F3})";
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public Vector3 normalized
        {
            get
            {
                float magnitude = MathF.Sqrt(x * x + y * y + z * z);
                return magnitude > 1e-5f ? this * (1f / magnitude) : zero;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public override string ToString() => $"({x:F3}, {y:F3}, {z:F3})";
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // point + w t + u x t, with u the vector part and t = 2 u x point
            Vector3 u = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = Cross(u, point) * 2f;
            return point + t * rotation.w + Cross(u, t);
        }

        private static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    /// <summary>
    /// Holds only what TRS builds: a translation, a rotation and a scale.
    /// </summary>
    public struct Matrix4x4
    {
        private Vector3 translation;
        private Quaternion rotation;
        private Vector3 scale;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 { translation = pos, rotation = q, scale = s };

        public Vector3 MultiplyPoint(Vector3 point) => translation + rotation * Vector3.Scale(point, scale);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public record struct Bounds(Vector3 center, Vector3 extents);

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // The stand-in has no project settings, so only the built-in first layer has a name.
        public static string LayerToName(int layer) => layer == 0 ? "Default" : "";
    }
}
