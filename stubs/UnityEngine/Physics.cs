// Stands in for the Unity engine's physics (UnityEngine): bodies move by their velocity, with no
// gravity and no collisions, and every collider is an unrotated box.
using System;

namespace UnityEngine
{
    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Writes the transform at once; in Unity, setting Rigidbody.position updates the transform
        /// only after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        /// <summary>
        /// Only stored here; Unity uses it to smooth the drawn pose.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale) * 0.5f);
    }

    public static class Physics
    {
        /// <summary>
        /// The query box is taken unrotated, like the colliders it is tested against.
        /// </summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            foreach (Collider collider in Host.Components<Collider>())
            {
                Bounds bounds = collider.bounds;
                if ((layerMask & (1 << collider.gameObject.layer)) != 0
                    && !(collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                    && MathF.Abs(bounds.center.x - center.x) < bounds.extents.x + halfExtents.x
                    && MathF.Abs(bounds.center.y - center.y) < bounds.extents.y + halfExtents.y
                    && MathF.Abs(bounds.center.z - center.z) < bounds.extents.z + halfExtents.z)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
