// Stand-in for the Unity engine's physics: colliders as axis-aligned boxes or spheres, a raycast
// and an overlap over the colliders that exist, Rigidbody moves, and OnTriggerEnter when a moving
// body enters a trigger. No forces, gravity or collision response. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static int NameToLayer(string n) => n == "Ignore Raycast" ? 2 : n == "Default" ? 0 : -1;
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Collider collider;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual (Vector3 min, Vector3 max) Bounds
        {
            get { var p = transform.position; return (p - Vector3.one * 0.5f, p + Vector3.one * 0.5f); }
        }
        internal float DistanceTo(Vector3 p)
        {
            var (min, max) = Bounds;
            var c = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
            return (c - p).magnitude;
        }
        internal override void CopyFieldsFrom(Component src, Dictionary<Object, Object> map)
        {
            base.CopyFieldsFrom(src, map);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                var c = transform.TransformPoint(center);
                var s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
                var e = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                var r = Math.Max(e.x, e.z);
                e = new Vector3(r, e.y, r);
                return (c - e, c + e);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override (Vector3 min, Vector3 max) Bounds
        {
            get { var c = transform.TransformPoint(center); var e = Vector3.one * radius; return (c - e, c + e); }
        }
    }

    public class CharacterController : Collider { }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion q) => transform.rotation = q;
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders(int mask) =>
            Host.Objects.ToArray().Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled && !c.isTrigger);

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (var c in Colliders(layerMask))
            {
                var (min, max) = c.Bounds;
                if (RayBox(ray, min, max, out float d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hit = new RaycastHit { distance = d, point = ray.GetPoint(d), collider = c };
                }
            }
            return hit.collider != null;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 p, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => c.DistanceTo(p) <= radius).ToArray();

        static bool RayBox(Ray r, Vector3 min, Vector3 max, out float dist)
        {
            float tmin = 0, tmax = float.MaxValue;
            float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            dist = 0;
            // As in the engine, a ray that starts inside a collider does not hit it.
            if (o[0] >= lo[0] && o[0] <= hi[0] && o[1] >= lo[1] && o[1] <= hi[1] && o[2] >= lo[2] && o[2] <= hi[2]) return false;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }

        static readonly HashSet<(Collider, Collider)> s_inside = new HashSet<(Collider, Collider)>();

        /// <summary>Sends OnTriggerEnter to both sides when a body's collider starts to overlap a trigger.</summary>
        internal static void Step()
        {
            var all = Host.Objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
            var triggers = all.Where(c => c.isTrigger).ToList();
            if (triggers.Count == 0) { s_inside.Clear(); return; }
            var bodies = all.Where(c => c.GetComponent<Rigidbody>() != null || c.transform.root.GetComponent<Rigidbody>() != null).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var t in triggers)
                foreach (var b in bodies)
                {
                    if (b == t || b.transform.root == t.transform.root) continue;
                    var (a1, a2) = t.Bounds; var (b1, b2) = b.Bounds;
                    if (a1.x > b2.x || b1.x > a2.x || a1.y > b2.y || b1.y > a2.y || a1.z > b2.z || b1.z > a2.z) continue;
                    now.Add((t, b));
                    if (s_inside.Contains((t, b))) continue;
                    foreach (var mb in t.GetComponents<MonoBehaviour>()) Host.Call(mb, "OnTriggerEnter", b);
                    foreach (var mb in b.GetComponents<MonoBehaviour>()) Host.Call(mb, "OnTriggerEnter", t);
                }
            s_inside.Clear(); s_inside.UnionWith(now);
        }
    }
}
