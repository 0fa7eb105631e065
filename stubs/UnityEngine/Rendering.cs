// Stands in for the Unity engine's rendering (UnityEngine): nothing is drawn; a renderer is
// visible while it is enabled, and a gizmo prints what it would draw.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled;
        public Material material { get; set; }
    }

    public class Material
    {
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Texture
    {
    }

    /// <summary>
    /// A blank placeholder: the stand-in holds no pixels.
    /// </summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            Console.WriteLine($"Gizmos.DrawWireCube center {matrix.MultiplyPoint(center)} size {size} color {color}");
        }
    }
}
