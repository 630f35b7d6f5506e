// Stand-in for the collision maths inside Unity's physics engine: world shapes of colliders, overlap tests and ray tests.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only box, sphere and capsule shapes exist in this stub. Unity's physics also has mesh,
    /// terrain and wheel colliders, and none of those has a counterpart here.
    /// </summary>
    internal enum ShapeKind : byte { Box, Sphere, Capsule }

    /// <summary>A collider's shape placed in the world, plus its world-aligned bounding box.</summary>
    internal struct WorldShape
    {
        public ShapeKind Kind;
        public Vector3 Center;               // box / sphere centre, capsule mid-point
        public Vector3 AxisX, AxisY, AxisZ;  // box orientation (unit, right-handed)
        public Vector3 Half;                 // box half sizes along its axes
        public Vector3 P0, P1;               // capsule core segment
        public float Radius;                 // sphere / capsule
        public Vector3 Min, Max;             // world-aligned bounding box

        public static WorldShape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            var s = new WorldShape
            {
                Kind = ShapeKind.Box,
                Center = center,
                AxisX = rotation * Vector3.right,
                AxisY = rotation * Vector3.up,
                AxisZ = rotation * Vector3.forward,
                Half = half,
            };
            var reach = new Vector3(
                Math.Abs(s.AxisX.x) * half.x + Math.Abs(s.AxisY.x) * half.y + Math.Abs(s.AxisZ.x) * half.z,
                Math.Abs(s.AxisX.y) * half.x + Math.Abs(s.AxisY.y) * half.y + Math.Abs(s.AxisZ.y) * half.z,
                Math.Abs(s.AxisX.z) * half.x + Math.Abs(s.AxisY.z) * half.y + Math.Abs(s.AxisZ.z) * half.z);
            s.Min = center - reach;
            s.Max = center + reach;
            return s;
        }

        public static WorldShape Sphere(Vector3 center, float radius)
        {
            var r = new Vector3(radius, radius, radius);
            return new WorldShape { Kind = ShapeKind.Sphere, Center = center, Radius = radius, Min = center - r, Max = center + r };
        }

        public static WorldShape Capsule(Vector3 p0, Vector3 p1, float radius)
        {
            var r = new Vector3(radius, radius, radius);
            return new WorldShape
            {
                Kind = ShapeKind.Capsule, Center = (p0 + p1) * 0.5f, P0 = p0, P1 = p1, Radius = radius,
                Min = Vector3.Min(p0, p1) - r, Max = Vector3.Max(p0, p1) + r,
            };
        }
    }

    internal static class ShapeMath
    {
        private const float ParallelEpsilon = 1e-6f;

        // ----- helpers -----

        private static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        private static Vector3 Axis(in WorldShape box, int i) => i == 0 ? box.AxisX : i == 1 ? box.AxisY : box.AxisZ;

        /// <summary>The point in the box's own frame (origin at its centre, along its axes).</summary>
        private static Vector3 ToBoxFrame(in WorldShape box, Vector3 p)
        {
            Vector3 d = p - box.Center;
            return new Vector3(Vector3.Dot(d, box.AxisX), Vector3.Dot(d, box.AxisY), Vector3.Dot(d, box.AxisZ));
        }

        /// <summary>Squared distance from a point to a solid box (zero inside).</summary>
        private static float PointBoxSq(in WorldShape box, Vector3 p)
        {
            Vector3 l = ToBoxFrame(box, p);
            float dx = Math.Max(Math.Abs(l.x) - box.Half.x, 0f);
            float dy = Math.Max(Math.Abs(l.y) - box.Half.y, 0f);
            float dz = Math.Max(Math.Abs(l.z) - box.Half.z, 0f);
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>Squared distance from a point to the segment a–b.</summary>
        private static float PointSegmentSq(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2) : 0f;
            return (a + ab * t - p).sqrMagnitude;
        }

        /// <summary>Squared distance between the segments p1–q1 and p2–q2.</summary>
        private static float SegmentSegmentSq(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 u = q1 - p1, v = q2 - p2, w = p1 - p2;
            float uu = Vector3.Dot(u, u), vv = Vector3.Dot(v, v), vw = Vector3.Dot(v, w);
            float s, t;
            if (uu <= ParallelEpsilon && vv <= ParallelEpsilon) return w.sqrMagnitude;
            if (uu <= ParallelEpsilon)
            {
                s = 0f;
                t = Mathf.Clamp01(vw / vv);
            }
            else
            {
                float uw = Vector3.Dot(u, w);
                if (vv <= ParallelEpsilon)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-uw / uu);
                }
                else
                {
                    // Best s on the infinite lines, clamped; then the best t for that s, and s again if t had to be clamped.
                    float uv = Vector3.Dot(u, v);
                    float det = uu * vv - uv * uv;
                    s = det > ParallelEpsilon * uu * vv ? Mathf.Clamp01((uv * vw - uw * vv) / det) : 0f;
                    t = (uv * s + vw) / vv;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-uw / uu); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((uv - uw) / uu); }
                }
            }
            return (p1 + u * s - (p2 + v * t)).sqrMagnitude;
        }

        // ----- overlap -----

        public static bool BoundsOverlap(in WorldShape a, in WorldShape b) =>
            a.Min.x <= b.Max.x && a.Max.x >= b.Min.x &&
            a.Min.y <= b.Max.y && a.Max.y >= b.Min.y &&
            a.Min.z <= b.Max.z && a.Max.z >= b.Min.z;

        /// <summary>True when the two solid shapes share a point (touching counts).</summary>
        public static bool Overlap(in WorldShape a, in WorldShape b)
        {
            switch (a.Kind)
            {
                case ShapeKind.Sphere:
                    switch (b.Kind)
                    {
                        case ShapeKind.Sphere: return Within((a.Center - b.Center).sqrMagnitude, a.Radius + b.Radius);
                        case ShapeKind.Box: return Within(PointBoxSq(b, a.Center), a.Radius);
                        default: return Within(PointSegmentSq(a.Center, b.P0, b.P1), a.Radius + b.Radius);
                    }
                case ShapeKind.Box:
                    switch (b.Kind)
                    {
                        case ShapeKind.Sphere: return Within(PointBoxSq(a, b.Center), b.Radius);
                        case ShapeKind.Box: return BoxBox(a, b);
                        default: return CapsuleBox(b, a);
                    }
                default:
                    switch (b.Kind)
                    {
                        case ShapeKind.Sphere: return Within(PointSegmentSq(b.Center, a.P0, a.P1), a.Radius + b.Radius);
                        case ShapeKind.Box: return CapsuleBox(a, b);
                        default: return Within(SegmentSegmentSq(a.P0, a.P1, b.P0, b.P1), a.Radius + b.Radius);
                    }
            }
        }

        private static bool Within(float distanceSq, float reach) => distanceSq <= reach * reach;

        /// <summary>Separating-axis test of two oriented boxes: the 3 + 3 face axes and the 9 edge-pair axes.</summary>
        private static bool BoxBox(in WorldShape a, in WorldShape b)
        {
            Span<float> r = stackalloc float[9];    // r[i*3+j] = a's axis i · b's axis j
            Span<float> abs = stackalloc float[9];
            for (int i = 0; i < 3; i++)
            {
                Vector3 ai = Axis(a, i);
                for (int j = 0; j < 3; j++)
                {
                    float d = Vector3.Dot(ai, Axis(b, j));
                    r[i * 3 + j] = d;
                    abs[i * 3 + j] = Math.Abs(d) + ParallelEpsilon;
                }
            }
            Vector3 t = ToBoxFrame(a, b.Center);    // b's centre in a's frame
            Vector3 ha = a.Half, hb = b.Half;

            for (int i = 0; i < 3; i++)
            {
                float reachB = hb.x * abs[i * 3] + hb.y * abs[i * 3 + 1] + hb.z * abs[i * 3 + 2];
                if (Math.Abs(Get(t, i)) > Get(ha, i) + reachB) return false;
            }
            for (int j = 0; j < 3; j++)
            {
                float reachA = ha.x * abs[j] + ha.y * abs[3 + j] + ha.z * abs[6 + j];
                float dist = t.x * r[j] + t.y * r[3 + j] + t.z * r[6 + j];
                if (Math.Abs(dist) > reachA + Get(hb, j)) return false;
            }
            for (int i = 0; i < 3; i++)
            {
                int i1 = (i + 1) % 3, i2 = (i + 2) % 3;
                for (int j = 0; j < 3; j++)
                {
                    int j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                    float reachA = Get(ha, i1) * abs[i2 * 3 + j] + Get(ha, i2) * abs[i1 * 3 + j];
                    float reachB = Get(hb, j1) * abs[i * 3 + j2] + Get(hb, j2) * abs[i * 3 + j1];
                    float dist = Get(t, i2) * r[i1 * 3 + j] - Get(t, i1) * r[i2 * 3 + j];
                    if (Math.Abs(dist) > reachA + reachB) return false;
                }
            }
            return true;
        }

        /// <summary>Capsule against box: the distance from the box to a point moving along the capsule's core is
        /// convex in the position along the core, so its minimum is found by narrowing the interval.</summary>
        private static bool CapsuleBox(in WorldShape capsule, in WorldShape box)
        {
            float r2 = capsule.Radius * capsule.Radius;
            Vector3 p0 = capsule.P0, seg = capsule.P1 - capsule.P0;
            if (PointBoxSq(box, p0) <= r2 || PointBoxSq(box, capsule.P1) <= r2) return true;
            if (seg.sqrMagnitude <= ParallelEpsilon * ParallelEpsilon) return false;
            float lo = 0f, hi = 1f;
            for (int k = 0; k < 48; k++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                float f1 = PointBoxSq(box, p0 + seg * m1), f2 = PointBoxSq(box, p0 + seg * m2);
                if (f1 <= r2 || f2 <= r2) return true;
                if (f1 < f2) hi = m2; else lo = m1;
            }
            return false;
        }

        // ----- rays -----

        /// <summary>First hit of the ray (unit 'dir') on the shape within maxDistance. A ray that starts inside the
        /// shape does not hit it, as in Unity.</summary>
        public static bool Raycast(in WorldShape s, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            switch (s.Kind)
            {
                case ShapeKind.Sphere: return RaySphere(s.Center, s.Radius, origin, dir, maxDistance, out distance, out normal);
                case ShapeKind.Box: return RayBox(s, origin, dir, maxDistance, out distance, out normal);
                default: return RayCapsule(s, origin, dir, maxDistance, out distance, out normal);
            }
        }

        /// <summary>Ray against the slab pair of each box axis, in the box's own frame.</summary>
        private static bool RayBox(in WorldShape box, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            Vector3 o = ToBoxFrame(box, origin);
            var d = new Vector3(Vector3.Dot(dir, box.AxisX), Vector3.Dot(dir, box.AxisY), Vector3.Dot(dir, box.AxisZ));
            if (Math.Abs(o.x) <= box.Half.x && Math.Abs(o.y) <= box.Half.y && Math.Abs(o.z) <= box.Half.z) return false;
            float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
            int enterAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), hi = Get(box.Half, i);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (Math.Abs(oi) > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > enter) { enter = t1; enterAxis = i; }
                if (t2 < leave) leave = t2;
                if (enter > leave) return false;
            }
            if (enterAxis < 0 || enter < 0f || enter > maxDistance) return false;
            distance = enter;
            normal = Get(d, enterAxis) > 0f ? -Axis(box, enterAxis) : Axis(box, enterAxis);
            return true;
        }

        private static bool RaySphere(Vector3 center, float radius, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            Vector3 m = origin - center;
            float c = m.sqrMagnitude - radius * radius;
            if (c <= 0f) return false;                 // starts inside
            float b = Vector3.Dot(m, dir);
            if (b > 0f) return false;                  // pointing away
            float disc = b * b - c;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance) return false;
            distance = t;
            normal = radius > 0f ? (origin + dir * t - center) / radius : -dir;
            return true;
        }

        /// <summary>Capsule = two end spheres and the side of a cylinder; from outside, the first hit on the union is
        /// the nearest of the first hits on the three parts.</summary>
        private static bool RayCapsule(in WorldShape s, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            float r = s.Radius;
            if (PointSegmentSq(origin, s.P0, s.P1) <= r * r) return false;
            bool hit = false;
            float best = maxDistance;
            if (RaySphere(s.P0, r, origin, dir, best, out float t0, out Vector3 n0)) { hit = true; best = t0; normal = n0; }
            if (RaySphere(s.P1, r, origin, dir, best, out float t1, out Vector3 n1)) { hit = true; best = t1; normal = n1; }

            Vector3 axis = s.P1 - s.P0;
            float len = axis.magnitude;
            if (len > ParallelEpsilon)
            {
                Vector3 u = axis / len;
                Vector3 oc = origin - s.P0;
                Vector3 dPerp = dir - u * Vector3.Dot(dir, u);
                Vector3 oPerp = oc - u * Vector3.Dot(oc, u);
                float a = dPerp.sqrMagnitude;
                if (a > 1e-12f)
                {
                    float b = Vector3.Dot(oPerp, dPerp);
                    float c = oPerp.sqrMagnitude - r * r;
                    float disc = b * b - a * c;
                    if (disc >= 0f)
                    {
                        float t = (-b - (float)Math.Sqrt(disc)) / a;
                        if (t >= 0f && t <= best)
                        {
                            float along = Vector3.Dot(oc + dir * t, u);
                            if (along >= 0f && along <= len)
                            {
                                hit = true; best = t;
                                normal = (oPerp + dPerp * t) / r;
                            }
                        }
                    }
                }
            }
            if (hit) distance = best;
            return hit;
        }
    }
}
