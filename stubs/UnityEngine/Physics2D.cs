// Stand-in for the Unity engine: 2D bodies and colliders. Each fixed step a body moves by its
// velocity (the scripts add their own gravity); colliders overlap by their bounds, and overlaps
// that begin, last and end send the trigger or collision messages to both objects' scripts.
// There is no other physics: nothing is pushed apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    [Flags]
    public enum RigidbodyConstraints2D {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
    }

    public sealed class Rigidbody2D : Component {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public RigidbodyConstraints2D constraints;

        /// <summary>
        /// Only velocity moves the body here: gravityScale, mass and FreezeRotation are never read.
        /// Unity's Rigidbody2D also pulls the body down each step by gravity times gravityScale.
        /// </summary>
        internal void Move(float dt) {
            var p = transform.position;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) == 0) p.x += velocity.x * dt;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) == 0) p.y += velocity.y * dt;
            transform.position = p;
        }
    }

    public sealed class Collision2D {
        public GameObject gameObject { get; internal set; }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger;
        public Vector2 offset;

        // The collider's local bounds, before the object's scale and position.
        internal virtual Rect Local { get { return new Rect(0f, 0f, 0f, 0f); } }

        internal Rect World {
            get {
                var local = Local;
                var scale = transform.lossyScale;
                var p = transform.position;
                float x1 = p.x + (local.x + offset.x) * scale.x, x2 = p.x + (local.x + local.width + offset.x) * scale.x;
                float y1 = p.y + (local.y + offset.y) * scale.y, y2 = p.y + (local.y + local.height + offset.y) * scale.y;
                return new Rect(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
            }
        }

        internal bool Live { get { return this && enabled && gameObject.activeInHierarchy; } }

        /// <summary>
        /// Tests only the axis-aligned boxes, so touching edges count and rotation is ignored,
        /// whereas Unity tests the colliders' real shapes.
        /// </summary>
        internal bool Overlaps(Collider2D other) {
            Rect a = World, b = other.World;
            return a.x <= b.x + b.width && b.x <= a.x + a.width && a.y <= b.y + b.height && b.y <= a.y + a.height;
        }

        public bool IsTouchingLayers(int layerMask = -1) {
            return Live && Engine.Components<Collider2D>().Any(c => c.gameObject != gameObject && (layerMask & (1 << c.gameObject.layer)) != 0 && Overlaps(c));
        }
    }

    public sealed class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Rect Local { get { return new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y); } }
    }

    public sealed class PolygonCollider2D : Collider2D {
        public Vector2[] points = new Vector2[0];

        /// <summary>
        /// A polygon counts as the box around its points, unlike Unity, which collides with the
        /// polygon itself.
        /// </summary>
        internal override Rect Local {
            get {
                if (points.Length == 0) return base.Local;
                float x = points.Min(p => p.x), y = points.Min(p => p.y);
                return new Rect(x, y, points.Max(p => p.x) - x, points.Max(p => p.y) - y);
            }
        }
    }

    /// <summary>
    /// Nothing joins the two bodies here, unlike Unity's spring joint, which pulls them together.
    /// </summary>
    public sealed class SpringJoint2D : Behaviour {
        public Rigidbody2D connectedBody;
    }

    internal static class Physics2D {
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step(float dt) {
            foreach (var body in Engine.Components<Rigidbody2D>()) body.Move(dt);
            var colliders = Engine.Components<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject != b.gameObject && (Body(a) || Body(b)) && a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var pair in _touching.Where(p => !now.Contains(p)).ToArray()) Send(pair, "Exit2D");
            foreach (var pair in now) Send(pair, _touching.Contains(pair) ? "Stay2D" : "Enter2D");
            _touching = now;
        }

        static bool Body(Collider2D c) { return c.gameObject.GetComponentInParent<Rigidbody2D>() != null; }

        static void Send((Collider2D a, Collider2D b) pair, string phase) {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Send(pair.a, pair.b, trigger, phase);
            Send(pair.b, pair.a, trigger, phase);
        }

        static void Send(Collider2D self, Collider2D other, bool trigger, string phase) {
            if (!self) return;
            object arg = trigger ? (object)other : new Collision2D { gameObject = other.gameObject };
            foreach (var script in self.gameObject._components.OfType<MonoBehaviour>().ToArray())
                if (script._awoken && !script._destroyed) Engine.Send(script, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
        }

        internal static void Reset() { _touching.Clear(); }
    }
}
