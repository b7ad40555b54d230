// Stand-in for UnityEngine.Collider, BoxCollider, and CapsuleCollider: the shapes the
// physics queries and the trigger messages work on. Sizes are local; the world shape comes from the
// object's Transform (position, rotation, lossyScale).

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The shape in world space, or null for a collider with no shape.</summary>
        internal virtual PhysicsShape WorldShape()
        {
            return null;
        }

        /// <summary>The point of the collider nearest to position (position itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            PhysicsShape shape = WorldShape();
            return shape == null ? position : shape.ClosestPoint(position);
        }

        static internal float Abs(float v)
        {
            return v < 0f ? -v : v;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override PhysicsShape WorldShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            return PhysicsShape.Box(t.TransformPoint(center),
                r * new Vector3(1f, 0f, 0f), r * new Vector3(0f, 1f, 0f), r * new Vector3(0f, 0f, 1f),
                new Vector3(Abs(size.x * s.x) / 2f, Abs(size.y * s.y) / 2f, Abs(size.z * s.z) / 2f));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis of the capsule: 0 X, 1 Y, 2 Z (local).</summary>
        public int direction = 1;

        internal override PhysicsShape WorldShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 axis;
            float axisScale, radiusScale;
            if (direction == 0)
            {
                axis = new Vector3(1f, 0f, 0f);
                axisScale = Abs(s.x);
                radiusScale = Mathf.Max(Abs(s.y), Abs(s.z));
            }
            else if (direction == 2)
            {
                axis = new Vector3(0f, 0f, 1f);
                axisScale = Abs(s.z);
                radiusScale = Mathf.Max(Abs(s.x), Abs(s.y));
            }
            else
            {
                axis = new Vector3(0f, 1f, 0f);
                axisScale = Abs(s.y);
                radiusScale = Mathf.Max(Abs(s.x), Abs(s.z));
            }
            float r = Abs(radius) * radiusScale;
            // The straight part is what is left of the height once the two half-sphere ends are taken off.
            float halfSegment = Mathf.Max(0f, Abs(height) * axisScale / 2f - r);
            Vector3 c = t.TransformPoint(center);
            Vector3 worldAxis = t.rotation * axis;
            return PhysicsShape.Capsule(c - worldAxis * halfSegment, c + worldAxis * halfSegment, r);
        }
    }
}
