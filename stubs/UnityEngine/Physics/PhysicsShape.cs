// Part of the stand-in for UnityEngine.Physics: the world-space geometry of a collider (oriented box,
// sphere or capsule) and the exact tests the queries and the trigger step use.

namespace UnityEngine
{
    /// <summary>
    /// Each collider turns into one of these world-space shapes: a box with unit axes and half
    /// extents, a sphere, or a capsule given as a segment plus radius, each with a bounding sphere.
    /// Cast uses closed-form ray tests (box slabs, sphere quadratic, capsule as a cylinder plus two
    /// end spheres) and grows sphere and capsule radii for sweeps, while a box swept by a sphere of
    /// nonzero radius goes through a numeric search instead: a ternary search finds the closest
    /// approach along the path, then bisection finds the first contact. Cast reports Miss, Inside
    /// or Hit, and turns any hit beyond maxDistance into Miss. Overlap first rejects pairs whose
    /// bounding spheres are apart, then reduces sphere and capsule cases to point or segment
    /// distance, and tests two boxes by separating axes.
    /// </summary>
    internal sealed class PhysicsShape
    {
        internal enum Kind { Box, Sphere, Capsule }

        internal Kind kind;
        internal Vector3 center;          // box and sphere
        internal Vector3[] axes;          // box: unit local x, y, z in world space
        internal float[] half;            // box: half extents along the axes
        internal Vector3 a, b;            // capsule: ends of the inner segment
        internal float radius;            // sphere and capsule
        internal Vector3 boundCenter;     // a sphere holding the whole shape
        internal float boundRadius;

        internal const int Miss = -1, Inside = 0, Hit = 1;

        static internal PhysicsShape Box(Vector3 c, Vector3 ax, Vector3 ay, Vector3 az, Vector3 h)
        {
            PhysicsShape s = new PhysicsShape();
            s.kind = Kind.Box;
            s.center = c;
            s.axes = new Vector3[] { ax, ay, az };
            s.half = new float[] { h.x, h.y, h.z };
            s.boundCenter = c;
            s.boundRadius = h.magnitude;
            return s;
        }

        static internal PhysicsShape Sphere(Vector3 c, float r)
        {
            PhysicsShape s = new PhysicsShape();
            s.kind = Kind.Sphere;
            s.center = c;
            s.radius = r;
            s.boundCenter = c;
            s.boundRadius = r;
            return s;
        }

        static internal PhysicsShape Capsule(Vector3 a, Vector3 b, float r)
        {
            PhysicsShape s = new PhysicsShape();
            s.kind = Kind.Capsule;
            s.a = a;
            s.b = b;
            s.radius = r;
            s.boundCenter = (a + b) * 0.5f;
            s.boundRadius = (b - a).magnitude * 0.5f + r;
            return s;
        }

        static internal Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 <= 0f)
            {
                return a;
            }
            float s = Mathf.Clamp(Vector3.Dot(p - a, ab) / len2, 0f, 1f);
            return a + ab * s;
        }

        /// <summary>The point of the shape nearest to p (p itself when p is inside).</summary>
        internal Vector3 ClosestPoint(Vector3 p)
        {
            switch (kind)
            {
                case Kind.Box:
                {
                    Vector3 rel = p - center;
                    Vector3 q = center;
                    for (int i = 0; i < 3; i++)
                    {
                        q += axes[i] * Mathf.Clamp(Vector3.Dot(rel, axes[i]), -half[i], half[i]);
                    }
                    return q;
                }
                case Kind.Sphere:
                {
                    Vector3 d = p - center;
                    float m = d.magnitude;
                    return m <= radius ? p : center + d * (radius / m);
                }
                default:
                {
                    Vector3 q = ClosestOnSegment(p, a, b);
                    Vector3 d = p - q;
                    float m = d.magnitude;
                    return m <= radius ? p : q + d * (radius / m);
                }
            }
        }

        /// <summary>Distance from p to the shape, 0 inside.</summary>
        internal float Distance(Vector3 p)
        {
            return (p - ClosestPoint(p)).magnitude;
        }

        /// <summary>
        /// The first time t (0..maxDistance) at which a sphere of radius inflate, moved from o along
        /// the unit direction d, touches the shape (inflate 0: a ray). Inside when it touches at the
        /// start; normal is the shape's outward normal at the touching point.
        /// </summary>
        internal int Cast(Vector3 o, Vector3 d, float inflate, float maxDistance, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            int result;
            switch (kind)
            {
                case Kind.Box:
                    result = inflate > 0f ? SweepConvex(o, d, inflate, maxDistance, out t, out normal) : RayBox(o, d, out t, out normal);
                    break;
                case Kind.Sphere:
                    result = RaySphere(o, d, center, radius + inflate, out t, out normal);
                    break;
                default:
                    result = RayCapsule(o, d, radius + inflate, out t, out normal);
                    break;
            }
            if (result == Hit && t > maxDistance)
            {
                return Miss;
            }
            return result;
        }

        int RayBox(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 rel = o - center;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterDir = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = Vector3.Dot(rel, axes[i]);
                float di = Vector3.Dot(d, axes[i]);
                if (Mathf.Abs(di) < 1e-8f)
                {
                    if (oi < -half[i] || oi > half[i])
                    {
                        return Miss;
                    }
                    continue;
                }
                float t1 = (-half[i] - oi) / di;
                float t2 = (half[i] - oi) / di;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                    enterDir = di;
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
                if (tEnter > tExit)
                {
                    return Miss;
                }
            }
            if (tExit < 0f)
            {
                return Miss;
            }
            if (enterAxis < 0 || tEnter < 0f)
            {
                return Inside;
            }
            t = tEnter;
            normal = enterDir > 0f ? -axes[enterAxis] : axes[enterAxis];
            return Hit;
        }

        static int RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 oc = o - c;
            float cc = Vector3.Dot(oc, oc) - r * r;
            if (cc < 0f)
            {
                return Inside;
            }
            float bb = Vector3.Dot(oc, d);
            float h = bb * bb - cc;
            if (h < 0f)
            {
                return Miss;
            }
            t = -bb - Mathf.Sqrt(h);
            if (t < 0f)
            {
                return Miss;
            }
            normal = (o + d * t - c).normalized;
            return Hit;
        }

        int RayCapsule(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if ((o - ClosestOnSegment(o, a, b)).magnitude < r)
            {
                return Inside;
            }
            // The capsule is the union of a finite cylinder and two spheres: its first hit is the
            // nearest of theirs.
            bool found = false;
            Vector3 ba = b - a;
            float baba = Vector3.Dot(ba, ba);
            if (baba > 1e-12f)
            {
                Vector3 oa = o - a;
                float bard = Vector3.Dot(ba, d);
                float baoa = Vector3.Dot(ba, oa);
                float rdoa = Vector3.Dot(d, oa);
                float oaoa = Vector3.Dot(oa, oa);
                float qa = baba - bard * bard;
                float qb = baba * rdoa - baoa * bard;
                float qc = baba * oaoa - baoa * baoa - r * r * baba;
                float h = qb * qb - qa * qc;
                if (qa > 1e-12f && h >= 0f)
                {
                    float tc = (-qb - Mathf.Sqrt(h)) / qa;
                    float y = baoa + tc * bard;
                    if (tc >= 0f && y > 0f && y < baba)
                    {
                        t = tc;
                        normal = (o + d * tc - (a + ba * (y / baba))).normalized;
                        found = true;
                    }
                }
            }
            float ts;
            Vector3 ns;
            if (RaySphere(o, d, a, r, out ts, out ns) == Hit && (!found || ts < t))
            {
                t = ts;
                normal = ns;
                found = true;
            }
            if (RaySphere(o, d, b, r, out ts, out ns) == Hit && (!found || ts < t))
            {
                t = ts;
                normal = ns;
                found = true;
            }
            return found ? Hit : Miss;
        }

        /// <summary>
        /// Sweep of a sphere against any of the shapes: the distance from the moving centre to the
        /// shape is convex along the path, so its minimum is found by ternary search and the first
        /// contact before it by bisection.
        /// </summary>
        int SweepConvex(Vector3 o, Vector3 d, float r, float maxDistance, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if (Distance(o) <= r)
            {
                return Inside;
            }
            // Beyond this the centre only moves away from the whole shape.
            float end = Mathf.Min(maxDistance, (o - boundCenter).magnitude + boundRadius + r);
            if (end < 0f)
            {
                return Miss;
            }
            float lo = 0f, hi = end;
            for (int i = 0; i < 80; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (Distance(o + d * m1) <= Distance(o + d * m2))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            float tMin = (lo + hi) / 2f;
            if (Distance(o + d * tMin) - r > 1e-4f)
            {
                return Miss;
            }
            lo = 0f;
            hi = tMin;
            for (int i = 0; i < 60; i++)
            {
                float mid = (lo + hi) / 2f;
                if (Distance(o + d * mid) <= r)
                {
                    hi = mid;
                }
                else
                {
                    lo = mid;
                }
            }
            t = hi;
            Vector3 p = o + d * t;
            Vector3 n = p - ClosestPoint(p);
            normal = n.sqrMagnitude > 0f ? n.normalized : -d;
            return Hit;
        }

        /// <summary>Smallest distance from the segment a-b to the shape (convex along the segment).</summary>
        float SegmentDistance(Vector3 sa, Vector3 sb)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (Distance(sa + (sb - sa) * m1) <= Distance(sa + (sb - sa) * m2))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            return Distance(sa + (sb - sa) * ((lo + hi) / 2f));
        }

        /// <summary>Whether two shapes overlap or touch.</summary>
        static internal bool Overlap(PhysicsShape x, PhysicsShape y)
        {
            if ((x.boundCenter - y.boundCenter).magnitude > x.boundRadius + y.boundRadius)
            {
                return false;
            }
            if (x.kind == Kind.Sphere)
            {
                return y.Distance(x.center) <= x.radius;
            }
            if (y.kind == Kind.Sphere)
            {
                return x.Distance(y.center) <= y.radius;
            }
            if (x.kind == Kind.Capsule)
            {
                return y.SegmentDistance(x.a, x.b) <= x.radius;
            }
            if (y.kind == Kind.Capsule)
            {
                return x.SegmentDistance(y.a, y.b) <= y.radius;
            }
            return BoxesOverlap(x, y);
        }

        /// <summary>Separating axis test of two oriented boxes (3 + 3 face axes, 9 edge axes).</summary>
        static bool BoxesOverlap(PhysicsShape x, PhysicsShape y)
        {
            Vector3 between = y.center - x.center;
            for (int i = 0; i < 3; i++)
            {
                if (Separates(x, y, between, x.axes[i]) || Separates(x, y, between, y.axes[i]))
                {
                    return false;
                }
            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Vector3 axis = Vector3.Cross(x.axes[i], y.axes[j]);
                    if (axis.sqrMagnitude > 1e-10f && Separates(x, y, between, axis))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        static bool Separates(PhysicsShape x, PhysicsShape y, Vector3 between, Vector3 axis)
        {
            float rx = 0f, ry = 0f;
            for (int i = 0; i < 3; i++)
            {
                rx += x.half[i] * Mathf.Abs(Vector3.Dot(x.axes[i], axis));
                ry += y.half[i] * Mathf.Abs(Vector3.Dot(y.axes[i], axis));
            }
            return Mathf.Abs(Vector3.Dot(between, axis)) > rx + ry;
        }
    }
}
