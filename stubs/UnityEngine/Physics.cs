// Stand-in for the Unity engine's physics: raycasts against active box colliders, and
// OnTriggerEnter when two active colliders, one a trigger, begin to overlap. Boxes are
// axis-aligned, placed by their transform's world position and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 Min => transform.position + Vector3.Scale(center - size / 2, transform.lossyScale);
        internal Vector3 Max => transform.position + Vector3.Scale(center + size / 2, transform.lossyScale);
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        private static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        private static List<BoxCollider> Colliders()
        {
            var list = new List<BoxCollider>();
            foreach (GameObject go in Engine.Objects)
                foreach (Component c in go.components)
                    if (c is BoxCollider box && box.enabledState)
                        list.Add(box);
            return list;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (BoxCollider box in Colliders())
            {
                // The slab test: the ray's span inside the box along each axis.
                float near = 0, far = maxDistance;
                Vector3 min = box.Min, max = box.Max;
                bool hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                    float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (Math.Abs(d) < 1e-9f)
                    {
                        hit = o >= lo && o <= hi;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    hit = near <= far;
                }
                if (hit)
                    hits.Add(new RaycastHit { collider = box });
            }
            return hits.ToArray();
        }

        private static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
            return aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y
                && aMin.z <= bMax.z && bMin.z <= aMax.z;
        }

        internal static void StepTriggers()
        {
            List<BoxCollider> colliders = Colliders();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider a = colliders[i], b = colliders[j];
                    // Any overlapping pair with a trigger counts; Unity also needs a Rigidbody on
                    // one of the two.
                    if ((a.isTrigger || b.isTrigger) && Overlap(a, b))
                        now.Add((a, b));
                }
            foreach (var (a, b) in now)
            {
                if (touching.Contains((a, b)))
                    continue;
                Engine.Send(a.gameObject, "OnTriggerEnter", b);
                Engine.Send(b.gameObject, "OnTriggerEnter", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}
