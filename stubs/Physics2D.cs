// Stand-in of the Unity engine's 2D physics (see README.md, "The stand-ins"): box and circle colliders,
// axis-aligned (rotation is ignored); rigidbodies moved by velocity and linear drag on the fixed step, with
// no gravity; solid colliders pushed out of each other and bounced as their materials say; trigger and
// collision messages; raycasts and circle overlaps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>How much a collision bounces: 0 keeps only the velocity along the surface, 1 reflects it whole.</summary>
    public class PhysicsMaterial2D : Object
    {
        /// <summary>
        /// Only bounciness is held: with no friction, a contact never slows the velocity along the
        /// surface, as Unity's friction would.
        /// </summary>
        public float bounciness { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        /// <summary>None: the default material, which does not bounce.</summary>
        public PhysicsMaterial2D sharedMaterial { get; set; }

        internal Vector2 Center => transform.TransformPoint(offset);
        internal virtual bool IsCircle => false;
        /// <summary>Half the size of the world box; for a circle, the radius on both axes.</summary>
        internal virtual Vector2 Extents => Vector2.zero;

        public Bounds bounds
        {
            get
            {
                Vector2 c = Center, e = Extents;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(e.x * 2, e.y * 2, 0));
            }
        }

        /// <summary>Enabled, on an active object of the scene.</summary>
        internal bool Live => !destroyed && enabled && gameObject.InScene && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override Vector2 Extents
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(Math.Abs(s.x) * size.x / 2, Math.Abs(s.y) * size.y / 2);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool IsCircle => true;

        internal override Vector2 Extents
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                return new Vector2(r, r);
            }
        }
    }

    /// <summary>
    /// Only velocity and drag are held: unlike Unity's Rigidbody2D there is no mass, body type,
    /// AddForce or angular motion.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float drag { get; set; }
    }

    /// <summary>What a collision message tells about the other side.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Rigidbody2D rigidbody)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
        }

        /// <summary>
        /// Unlike Unity's Collision2D, there are no contact points, relative velocity or
        /// otherCollider.
        /// </summary>
        public Collider2D collider { get; }
        public Rigidbody2D rigidbody { get; }
        /// <summary>The other object: that of its rigidbody, or of its collider when it has none.</summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    /// <summary>
    /// Unlike Unity's RaycastHit2D, this has no conversion to bool and no fraction, rigidbody or
    /// transform, so a miss can only be told by collider being null.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Within this gap, solid colliders still touch.</summary>
        const float Skin = 0.01f;

        /// <summary>Two colliders in either order.</summary>
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;
            public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) =>
                (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        class Contact
        {
            public Pair pair;
            public Rigidbody2D bodyA, bodyB;
            public bool trigger;
        }

        static readonly HashSet<Pair> ignored = new HashSet<Pair>();
        /// <summary>The layer collision matrix: pairs of layers (lower first) whose colliders never meet.</summary>
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static Dictionary<Pair, Contact> contacts = new Dictionary<Pair, Contact>();

        internal static void Reset()
        {
            ignored.Clear();
            ignoredLayers.Clear();
            contacts.Clear();
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) ignored.Add(new Pair(collider1, collider2));
            else ignored.Remove(new Pair(collider1, collider2));
        }

        /// <summary>The project's layer collision matrix: colliders on these two layers never touch.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignoredLayers.Add(key);
            else ignoredLayers.Remove(key);
        }

        static bool Ignored(Collider2D a, Collider2D b)
        {
            int la = a.gameObject.layer, lb = b.gameObject.layer;
            return ignored.Contains(new Pair(a, b)) || ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb)));
        }

        static List<Collider2D> LiveColliders() =>
            World.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.Live).ToList();

        // ---- Shapes -------------------------------------------------------------------------------

        /// <summary>How deep a is in b (negative: the gap between them), and the normal that pushes a out of b.</summary>
        static float Depth(Collider2D a, Collider2D b, out Vector2 normal)
        {
            Vector2 ca = a.Center, cb = b.Center, ea = a.Extents, eb = b.Extents;
            if (a.IsCircle && b.IsCircle)
            {
                var d = ca - cb;
                float len = d.magnitude;
                normal = len > 1e-6f ? d * (1 / len) : Vector2.up;
                return ea.x + eb.x - len;
            }
            if (!a.IsCircle && !b.IsCircle)
            {
                float dx = ca.x - cb.x, dy = ca.y - cb.y;
                float px = ea.x + eb.x - Math.Abs(dx), py = ea.y + eb.y - Math.Abs(dy);
                if (px < py) { normal = new Vector2(dx < 0 ? -1 : 1, 0); return px; }
                normal = new Vector2(0, dy < 0 ? -1 : 1);
                return py;
            }
            if (a.IsCircle) return CircleInBox(ca, ea.x, cb, eb, out normal);
            float depth = CircleInBox(cb, eb.x, ca, ea, out normal);
            normal = normal * -1;
            return depth;
        }

        static float CircleInBox(Vector2 c, float r, Vector2 boxCenter, Vector2 half, out Vector2 normal)
        {
            var d = c - boxCenter;
            if (Math.Abs(d.x) > half.x || Math.Abs(d.y) > half.y)
            {
                var closest = new Vector2(Mathf.Clamp(d.x, -half.x, half.x), Mathf.Clamp(d.y, -half.y, half.y));
                var gap = d - closest;
                float len = gap.magnitude;
                normal = gap * (1 / len);
                return r - len;
            }
            float px = half.x - Math.Abs(d.x), py = half.y - Math.Abs(d.y);
            if (px < py) { normal = new Vector2(d.x < 0 ? -1 : 1, 0); return r + px; }
            normal = new Vector2(0, d.y < 0 ? -1 : 1);
            return r + py;
        }

        /// <summary>Whether the boxes around the two colliders come within margin of each other.</summary>
        static bool Near(Collider2D a, Collider2D b, float margin)
        {
            Vector2 d = a.Center - b.Center, ea = a.Extents, eb = b.Extents;
            return Math.Abs(d.x) <= ea.x + eb.x + margin && Math.Abs(d.y) <= ea.y + eb.y + margin;
        }

        // ---- Simulation ---------------------------------------------------------------------------

        /// <summary>One fixed step: bodies move and bounce, then the contact messages are sent.</summary>
        internal static void Simulate(float dt)
        {
            var colliders = LiveColliders();
            var bodyOf = colliders.ToDictionary(c => c, c => c.GetComponentInParent<Rigidbody2D>());
            var solids = colliders.Where(c => !c.isTrigger).ToList();
            float piece = Math.Max(0.01f, solids.Select(c => Math.Min(c.Extents.x, c.Extents.y) / 2).DefaultIfEmpty(1f).Min());

            var bodies = World.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList();
            var pushed = new HashSet<Pair>();
            foreach (var body in bodies) Move(body, dt, piece, solids, bodyOf, pushed);

            var now = new Dictionary<Pair, Contact>();
            var withBody = colliders.Where(c => bodyOf[c] != null).ToList();
            var without = colliders.Where(c => bodyOf[c] == null).ToList();
            for (int i = 0; i < withBody.Count; i++)
                foreach (var other in withBody.Skip(i + 1).Concat(without))
                {
                    Collider2D a = withBody[i];
                    Rigidbody2D ra = bodyOf[a], rb = bodyOf[other];
                    var pair = new Pair(a, other);
                    if (ReferenceEquals(ra, rb) || Ignored(a, other)) continue;
                    bool trigger = a.isTrigger || other.isTrigger;
                    if (pushed.Contains(pair) || (Near(a, other, Skin) && Depth(a, other, out _) > (trigger ? 0 : -Skin)))
                        now[pair] = new Contact { pair = pair, bodyA = ra, bodyB = rb, trigger = trigger };
                }

            var before = contacts;
            contacts = now;
            foreach (var c in now.Values) Send(c, before.ContainsKey(c.pair) ? "Stay" : "Enter");
            foreach (var c in before.Values) if (!now.ContainsKey(c.pair)) Send(c, "Exit");
        }

        /// <summary>Moves the body by its velocity in pieces short enough not to pass through a collider,
        /// pushes its solid colliders out of the others (noting the pairs in pushed) and takes away its velocity
        /// into them, giving back as much as their material's bounciness, then applies drag.</summary>
        static void Move(Rigidbody2D body, float dt, float piece, List<Collider2D> solids, Dictionary<Collider2D, Rigidbody2D> bodyOf, HashSet<Pair> pushed)
        {
            var own = solids.Where(c => ReferenceEquals(bodyOf[c], body)).ToList();
            float reach = body.velocity.magnitude * dt;
            var others = solids.Where(o => !ReferenceEquals(bodyOf[o], body) && own.Any(c => !Ignored(c, o) && Near(c, o, reach + Skin))).ToList();
            int steps = Math.Max(1, (int)Math.Ceiling(reach / piece));
            for (int i = 0; i < steps; i++)
            {
                body.transform.position += (Vector3)(body.velocity * (dt / steps));
                foreach (var c in own)
                    foreach (var o in others)
                    {
                        if (Ignored(c, o)) continue;
                        float depth = Depth(c, o, out var n);
                        if (depth <= 0) continue;
                        pushed.Add(new Pair(c, o));
                        // Only this body is pushed out and, below, has its velocity changed; a
                        // body that owns the other collider keeps its place and velocity, where
                        // Unity shares the impulse between two dynamic bodies by their masses.
                        body.transform.position += (Vector3)(n * depth);
                        float into = Vector2.Dot(body.velocity, n);
                        if (into < 0) body.velocity -= n * ((1 + Bounciness(c, o)) * into);
                    }
            }
            body.velocity *= 1 / (1 + body.drag * dt);
        }

        /// <summary>Where both colliders have a material, the larger bounciness counts.</summary>
        static float Bounciness(Collider2D a, Collider2D b) =>
            Math.Max(a.sharedMaterial?.bounciness ?? 0, b.sharedMaterial?.bounciness ?? 0);

        static void Send(Contact c, string phase)
        {
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Tell(c.pair.a, c.bodyA, message, c.trigger ? c.pair.b : (object)new Collision2D(c.pair.b, c.bodyB));
            Tell(c.pair.b, c.bodyB, message, c.trigger ? c.pair.a : (object)new Collision2D(c.pair.a, c.bodyA));
        }

        /// <summary>Tells every behaviour, enabled or not, of the collider's object and of its body's object.</summary>
        static void Tell(Collider2D self, Rigidbody2D body, string message, object other)
        {
            var receivers = self.gameObject.GetComponents<MonoBehaviour>().ToList();
            if (body != null && body.gameObject != self.gameObject) receivers.AddRange(body.gameObject.GetComponents<MonoBehaviour>());
            foreach (var mb in receivers)
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) World.Call(mb, message, other);
        }

        // ---- Queries ------------------------------------------------------------------------------

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                bool hit = c.IsCircle ? RayCircle(origin, dir, c.Center, c.Extents.x, out float t, out var n)
                                      : RayBox(origin, dir, c.Center, c.Extents, out t, out n);
                if (hit && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = n, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool RayCircle(Vector2 o, Vector2 d, Vector2 center, float r, out float t, out Vector2 normal)
        {
            var m = o - center;
            float b = Vector2.Dot(m, d), c = Vector2.Dot(m, m) - r * r;
            t = 0;
            normal = d * -1;
            if (c <= 0) return true;
            float disc = b * b - c;
            if (b > 0 || disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            normal = (o + d * t - center) * (1 / r);
            return true;
        }

        static bool RayBox(Vector2 o, Vector2 d, Vector2 center, Vector2 half, out float t, out Vector2 normal)
        {
            Vector2 lo = center - half, hi = center + half;
            t = 0;
            normal = d * -1;
            if (o.x >= lo.x && o.x <= hi.x && o.y >= lo.y && o.y <= hi.y) return true;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oi = axis == 0 ? o.x : o.y, di = axis == 0 ? d.x : d.y;
                float l = axis == 0 ? lo.x : lo.y, h = axis == 0 ? hi.x : hi.y;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < l || oi > h) return false;
                    continue;
                }
                float t1 = (l - oi) / di, t2 = (h - oi) / di, side = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); side = 1; }
                if (t1 > enter) { enter = t1; normal = axis == 0 ? new Vector2(side, 0) : new Vector2(0, side); }
                exit = Math.Min(exit, t2);
            }
            t = enter;
            return enter >= 0 && enter <= exit;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && CircleDepth(point, radius, c) >= 0).ToArray();
        }

        static float CircleDepth(Vector2 point, float radius, Collider2D c)
        {
            if (c.IsCircle) return radius + c.Extents.x - Vector2.Distance(point, c.Center);
            return CircleInBox(point, radius, c.Center, c.Extents, out _);
        }
    }
}
