// Stand-in for Unity's physics: box and mesh colliders, raycasts (nearest hit, layer masks) and trigger enter/exit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        internal abstract bool Raycast(Ray ray, out float distance);
        internal bool Live => !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset;

        protected static Bounds BoundsOf(IEnumerable<Vector3> worldPoints)
        {
            var pts = worldPoints.ToList();
            var min = pts.Aggregate(Vector3.Min);
            var max = pts.Aggregate(Vector3.Max);
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var r = transform.rotation;
                var h = Vector3.Scale(size * 0.5f, transform.lossyScale);
                Vector3 x = r * new Vector3(h.x, 0, 0), y = r * new Vector3(0, h.y, 0), z = r * new Vector3(0, 0, h.z);
                var e = new Vector3(MathF.Abs(x.x) + MathF.Abs(y.x) + MathF.Abs(z.x), MathF.Abs(x.y) + MathF.Abs(y.y) + MathF.Abs(z.y), MathF.Abs(x.z) + MathF.Abs(y.z) + MathF.Abs(z.z));
                return new Bounds(transform.TransformPoint(center), e * 2);
            }
        }

        internal override bool Raycast(Ray ray, out float distance)
        {
            // Slab test in the box's local space; a ray that starts inside the box does not hit it, as in PhysX.
            distance = 0;
            var o = transform.InverseTransformPoint(ray.origin) - center;
            var d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            var h = size * 0.5f;
            if (MathF.Abs(o.x) <= h.x && MathF.Abs(o.y) <= h.y && MathF.Abs(o.z) <= h.z) return false;
            float tMin = 0, tMax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-9f) { if (o[i] < -h[i] || o[i] > h[i]) return false; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                tMin = MathF.Max(tMin, MathF.Min(t1, t2));
                tMax = MathF.Min(tMax, MathF.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal IEnumerable<(Vector3, Vector3, Vector3)> WorldTriangles()
        {
            var v = sharedMesh.vertices.Select(p => transform.TransformPoint(p)).ToArray();
            var t = sharedMesh.triangles;
            for (int i = 0; i + 2 < t.Length; i += 3) yield return (v[t[i]], v[t[i + 1]], v[t[i + 2]]);
        }
        public override Bounds bounds => sharedMesh == null || sharedMesh.vertices.Length == 0
            ? new Bounds(transform.position, Vector3.zero) : BoundsOf(sharedMesh.vertices.Select(p => transform.TransformPoint(p)));

        /// <summary>
        /// Back faces count as hits in this stub, whereas Unity's mesh-collider raycasts skip back
        /// faces unless Physics.queriesHitBackfaces is set.
        /// </summary>
        internal override bool Raycast(Ray ray, out float distance)
        {
            distance = float.MaxValue;
            if (sharedMesh == null) return false;
            foreach (var (a, b, c) in WorldTriangles())
            {
                // Möller–Trumbore, both faces.
                var e1 = b - a; var e2 = c - a;
                var p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (MathF.Abs(det) < 1e-9f) continue;
                var s = ray.origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                var q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ray.direction, q) / det;
                if (w < 0 || u + w > 1) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t >= 0 && t < distance) distance = t;
            }
            return distance < float.MaxValue;
        }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, ~0);
        /// <summary>
        /// The default mask ~0 includes layer 2 in this stub, whereas Unity's Raycast defaults to
        /// Physics.DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.MaxValue, int layerMask = ~0)
        {
            var ray = new Ray(origin, direction);
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Raycast(ray, out float d) && d <= best)
                {
                    best = d; found = true;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
            return found;
        }

        static List<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToList();

        /// <summary>Finds the trigger pairs that start or stop overlapping: (receiver, other, entered).</summary>
        internal static List<(Collider, Collider, bool)> Step()
        {
            var all = Colliders();
            var withBody = Object.FindObjectsOfType<Rigidbody>().SelectMany(r => r.GetComponentsInChildren<Collider>()).Where(c => c.Live).Distinct().ToList();
            var bounds = all.ToDictionary(c => c, c => c.bounds);
            var triangles = new Dictionary<MeshCollider, List<(Vector3, Vector3, Vector3)>>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in withBody)
            {
                foreach (var b in all)
                {
                    if (ReferenceEquals(a, b) || !(a.isTrigger || b.isTrigger)) continue;
                    var key = Key(a, b);
                    if (now.Contains(key) || !bounds[a].Intersects(bounds[b])) continue;
                    if (Overlap(a, b, triangles)) now.Add(key);
                }
            }
            var events = new List<(Collider, Collider, bool)>();
            foreach (var (a, b) in now.Where(p => !touching.Contains(p))) { events.Add((a, b, true)); events.Add((b, a, true)); }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live)) { events.Add((a, b, false)); events.Add((b, a, false)); }
            touching = now;
            return events;
        }

        static (Collider, Collider) Key(Collider a, Collider b) => a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);

        // A mesh's world triangles are computed once a step, however many boxes meet its bounds.
        static bool Overlap(Collider a, Collider b, Dictionary<MeshCollider, List<(Vector3, Vector3, Vector3)>> triangles)
        {
            if (a is MeshCollider && b is BoxCollider) (a, b) = (b, a);
            if (a is BoxCollider box && b is MeshCollider mesh && mesh.sharedMesh != null)
            {
                if (!triangles.TryGetValue(mesh, out var world)) triangles[mesh] = world = mesh.WorldTriangles().ToList();
                return world.Any(t => TriangleMeetsBox(box, t));
            }
            // Box against box, mesh against mesh, and box against a MeshCollider with no
            // sharedMesh all count as overlapping once their axis-aligned world bounds meet, so
            // rotated boxes can raise trigger events without touching; Unity tests the actual
            // collider shapes.
            return true; // boxes: their bounds already meet
        }

        // Separating-axis test of a triangle against the box, in the box's local space.
        static bool TriangleMeetsBox(BoxCollider box, (Vector3, Vector3, Vector3) tri)
        {
            var h = box.size * 0.5f;
            Vector3 L(Vector3 p) => box.transform.InverseTransformPoint(p) - box.center;
            var v = new[] { L(tri.Item1), L(tri.Item2), L(tri.Item3) };
            var edges = new[] { v[1] - v[0], v[2] - v[1], v[0] - v[2] };
            var axes = new List<Vector3> { Vector3.right, Vector3.up, Vector3.forward, Vector3.Cross(edges[0], edges[1]) };
            foreach (var e in edges) { axes.Add(Vector3.Cross(Vector3.right, e)); axes.Add(Vector3.Cross(Vector3.up, e)); axes.Add(Vector3.Cross(Vector3.forward, e)); }
            foreach (var axis in axes)
            {
                if (axis.sqrMagnitude < 1e-12f) continue;
                float p0 = Vector3.Dot(v[0], axis), p1 = Vector3.Dot(v[1], axis), p2 = Vector3.Dot(v[2], axis);
                float r = h.x * MathF.Abs(axis.x) + h.y * MathF.Abs(axis.y) + h.z * MathF.Abs(axis.z);
                if (MathF.Min(p0, MathF.Min(p1, p2)) > r || MathF.Max(p0, MathF.Max(p1, p2)) < -r) return false;
            }
            return true;
        }

        internal static void Forget(Component c)
        {
            if (c is Collider col) touching.RemoveWhere(p => ReferenceEquals(p.Item1, col) || ReferenceEquals(p.Item2, col));
        }
        internal static void Reset() => touching.Clear();
    }
}
