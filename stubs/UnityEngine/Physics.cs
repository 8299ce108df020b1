// Stand-in for the Unity engine's camera and plain physics, written from the game's callers:
// an orthographic Camera, box colliders (3D and 2D), Physics.Raycast, trigger messages and the
// OnMouseDown/OnMouseUp messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera maps screen points to world points using orthographicSize and the
    /// screen's aspect ratio. Physics rebuilds its collider list from Engine on every call and
    /// remembers touching pairs between calls of Triggers.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// Nothing below uses rect, unlike Unity, where the viewport rect shifts and scales screen
        /// coordinates.
        /// </summary>
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main => Engine.AllObjects().Where(g => g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect, c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (orthographicSize * aspect) + 1f) / 2f * Screen.width, ((w.y - c.y) / orthographicSize + 1f) / 2f * Screen.height, w.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    /// <summary>A 3D box collider: center and size in local units, scaled with the object.</summary>
    public class Collider : Behaviour
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal Vector3 Min => transform.position + Vector3.Scale(center - size / 2f, transform.lossyScale);
        internal Vector3 Max => transform.position + Vector3.Scale(center + size / 2f, transform.lossyScale);
        internal bool Live => enabled && gameObject.activeInHierarchy;
    }
    public class BoxCollider : Collider { }

    /// <summary>A 2D box collider: offset and size in local units, scaled with the object.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;
        internal Vector2 Min => (Vector2)transform.position + (Vector2)Vector3.Scale(offset - size / 2f, transform.lossyScale);
        internal Vector2 Max => (Vector2)transform.position + (Vector2)Vector3.Scale(offset + size / 2f, transform.lossyScale);
        internal bool Live => enabled && gameObject.activeInHierarchy;
        internal bool Contains(Vector2 p) { var a = Min; var b = Max; return p.x >= System.Math.Min(a.x, b.x) && p.x <= System.Math.Max(a.x, b.x) && p.y >= System.Math.Min(a.y, b.y) && p.y <= System.Math.Max(a.y, b.y); }
        internal bool Overlaps(Collider2D o)
        {
            Vector2 a0 = Min, a1 = Max, b0 = o.Min, b1 = o.Max;
            return System.Math.Min(a0.x, a1.x) <= System.Math.Max(b0.x, b1.x) && System.Math.Min(b0.x, b1.x) <= System.Math.Max(a0.x, a1.x)
                && System.Math.Min(a0.y, a1.y) <= System.Math.Max(b0.y, b1.y) && System.Math.Min(b0.y, b1.y) <= System.Math.Max(a0.y, a1.y);
        }
    }
    public class BoxCollider2D : Collider2D { }

    /// <summary>
    /// AddForce adds the force straight to velocity with no mass or time step, unlike Unity, which
    /// divides by mass over the fixed step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        /// <summary>Values only: a force changes the velocity that the body keeps; nothing moves.</summary>
        public void AddForce(Vector2 force) => velocity += force;
    }

    public static class Physics
    {
        static readonly HashSet<(Collider2D, Collider2D)> touching2D = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(Collider, Collider)> touching3D = new HashSet<(Collider, Collider)>();
        static GameObject mouseTarget;

        /// <summary>Hits the nearest enabled 3D collider on the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = default;
            float best = float.PositiveInfinity;
            foreach (var c in Colliders<Collider>())
            {
                // A ray that starts inside a box hits it at distance 0, unlike Unity, whose
                // Raycast skips colliders the ray starts inside.
                if (!c.Live || !Slab(ray, c.Min, c.Max, out float d) || d > maxDistance || d >= best) continue;
                best = d;
                hit = new RaycastHit { collider = c };
            }
            return hit.collider != null;
        }

        static bool Slab(Ray r, Vector3 a, Vector3 b, out float dist)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
            float[] lo = { System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y), System.Math.Min(a.z, b.z) };
            float[] hi = { System.Math.Max(a.x, b.x), System.Math.Max(a.y, b.y), System.Math.Max(a.z, b.z) };
            dist = 0;
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = System.Math.Max(tmin, System.Math.Min(t1, t2));
                tmax = System.Math.Min(tmax, System.Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }

        static List<T> Colliders<T>() where T : Behaviour =>
            Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => c.enabled).ToList();

        /// <summary>OnMouseDown goes to the object whose collider is under the mouse (nearest first);
        /// OnMouseUp to the same object when the button is released.</summary>
        internal static void MouseEvents()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseTarget = null;
                var cam = Camera.main;
                if (cam == null) return;
                if (Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit)) mouseTarget = hit.collider.gameObject;
                else
                {
                    Vector2 p = cam.ScreenToWorldPoint(Input.mousePosition);
                    mouseTarget = Colliders<Collider2D>().Where(c => c.Contains(p)).OrderBy(c => c.transform.position.z).FirstOrDefault()?.gameObject;
                }
                mouseTarget?.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.GetMouseButtonUp(0) && mouseTarget != null)
            {
                var target = mouseTarget;
                mouseTarget = null;
                target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>Overlapping enabled colliders: OnTriggerEnter2D/Stay2D/Exit2D, and OnTriggerEnter in 3D.</summary>
        internal static void Triggers()
        {
            // Any two overlapping enabled colliders on different objects get trigger messages,
            // ignoring isTrigger and bodies, unlike Unity, which needs both.
            var list2 = Colliders<Collider2D>();
            var now2 = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < list2.Count; i++)
                for (int j = i + 1; j < list2.Count; j++)
                    if (list2[i].gameObject != list2[j].gameObject && list2[i].Overlaps(list2[j])) now2.Add((list2[i], list2[j]));
            foreach (var pair in now2) Send(pair.Item1, pair.Item2, touching2D.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching2D.Where(p => !now2.Contains(p)).ToList())
                if (pair.Item1 != null && pair.Item2 != null) Send(pair.Item1, pair.Item2, "OnTriggerExit2D");
            touching2D.Clear(); touching2D.UnionWith(now2);

            var list3 = Colliders<Collider>();
            var now3 = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < list3.Count; i++)
                for (int j = i + 1; j < list3.Count; j++)
                {
                    Vector3 a0 = list3[i].Min, a1 = list3[i].Max, b0 = list3[j].Min, b1 = list3[j].Max;
                    if (list3[i].gameObject != list3[j].gameObject && a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y && a0.z <= b1.z && b0.z <= a1.z)
                        now3.Add((list3[i], list3[j]));
                }
            // 3D pairs get only OnTriggerEnter, unlike Unity, which also sends OnTriggerStay and
            // OnTriggerExit.
            foreach (var pair in now3.Where(p => !touching3D.Contains(p))) Send(pair.Item1, pair.Item2, "OnTriggerEnter");
            touching3D.Clear(); touching3D.UnionWith(now3);
        }

        static void Send(Component a, Component b, string message)
        {
            if (a.gameObject != null && !a.destroyed) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (b.gameObject != null && !b.destroyed) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
