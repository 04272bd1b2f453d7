// Stand-in for Unity's 2D physics: Rigidbody2D moves its object by velocity each frame, and
// BoxCollider2D boxes (in world space, with the object's rotation and scale) that start to
// overlap send OnTriggerEnter2D or OnCollisionEnter2D. The only collision response: a body does
// not move into a wall (a solid box with no body).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float mass = 1f;
        public float drag;

        /// <summary>Changes the velocity by force / mass.</summary>
        public void AddForce(Vector2 force) { velocity += force / mass; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Vector2[] Corners()
        {
            Vector2[] corners = new Vector2[4];
            float hx = size.x / 2, hy = size.y / 2;
            Vector2[] local = { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) };
            for (int i = 0; i < 4; i++) corners[i] = transform.TransformPoint(local[i] + offset);
            return corners;
        }
    }

    public sealed class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        /// <summary>The other body's object, or the other collider's when it has no body.</summary>
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    static class Physics2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Step()
        {
            List<BoxCollider2D> colliders = Engine.Active<BoxCollider2D>().FindAll(box => box.enabled);
            int n = colliders.Count;
            Rigidbody2D[] bodies = new Rigidbody2D[n];
            List<Vector2[]> walls = new List<Vector2[]>();
            Dictionary<Rigidbody2D, List<BoxCollider2D>> solid = new Dictionary<Rigidbody2D, List<BoxCollider2D>>();
            for (int i = 0; i < n; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                if (colliders[i].isTrigger) continue;
                if (bodies[i] == null) walls.Add(colliders[i].Corners());
                else if (solid.TryGetValue(bodies[i], out List<BoxCollider2D> own)) own.Add(colliders[i]);
                else solid[bodies[i]] = new List<BoxCollider2D> { colliders[i] };
            }

            foreach (Rigidbody2D rb in Engine.Active<Rigidbody2D>())
            {
                // Kinematic bodies stay where they are in this stub, while Unity still moves a
                // kinematic Rigidbody2D by its velocity.
                if (rb.isKinematic) continue;
                if (rb.drag > 0) rb.velocity *= 1f / (1f + rb.drag * Engine.FrameTime);
                // The step uses the frame time, and velocity changes only through drag. Unity
                // instead advances physics in fixed time steps and also pulls dynamic bodies down
                // by gravity times gravityScale.
                Vector2 step = rb.velocity * Engine.FrameTime;
                // Bodies pass through each other and through triggers, and only walls stop them,
                // whereas Unity pushes apart dynamic bodies that collide.
                if (walls.Count == 0 || !solid.TryGetValue(rb, out List<BoxCollider2D> own)) rb.transform.position += (Vector3)step;
                else { Move(rb, own, walls, new Vector3(step.x, 0)); Move(rb, own, walls, new Vector3(0, step.y)); }
            }

            Vector2[][] corners = new Vector2[n][];
            float[] minX = new float[n], maxX = new float[n], minY = new float[n], maxY = new float[n];
            for (int i = 0; i < n; i++)
            {
                corners[i] = colliders[i].Corners();
                minX[i] = maxX[i] = corners[i][0].x; minY[i] = maxY[i] = corners[i][0].y;
                foreach (Vector2 c in corners[i])
                {
                    minX[i] = Math.Min(minX[i], c.x); maxX[i] = Math.Max(maxX[i], c.x);
                    minY[i] = Math.Min(minY[i], c.y); maxY[i] = Math.Max(maxY[i], c.y);
                }
            }

            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            List<(BoxCollider2D, BoxCollider2D)> started = new List<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (ReferenceEquals(bodies[i], bodies[j])) continue;
                    if (maxX[i] < minX[j] || maxX[j] < minX[i] || maxY[i] < minY[j] || maxY[j] < minY[i]) continue;
                    if (!Overlap(corners[i], corners[j])) continue;
                    var pair = (colliders[i], colliders[j]);
                    now.Add(pair);
                    if (!touching.Contains(pair)) started.Add(pair);
                }
            }
            touching = now;

            // Only the first frame of contact is reported. Unity also sends Stay and Exit messages
            // for triggers and collisions, which this stub never does.
            foreach (var (a, b) in started)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                Dispatch(a, b, trigger);
                Dispatch(b, a, trigger);
            }
        }

        // The only collision response: a body's solid box does not enter a solid box that has no
        // body (a wall); the move along that axis is cancelled, so the body slides along it.
        static void Move(Rigidbody2D rb, List<BoxCollider2D> own, List<Vector2[]> walls, Vector3 delta)
        {
            List<Vector2[]> before = own.ConvertAll(box => box.Corners());
            rb.transform.position += delta;
            for (int i = 0; i < own.Count; i++)
            {
                Vector2[] after = own[i].Corners();
                foreach (Vector2[] wall in walls)
                    if (Overlap(after, wall) && !Overlap(before[i], wall)) { rb.transform.position -= delta; return; }
            }
        }

        static bool Overlap(Vector2[] a, Vector2[] b)
        {
            return !Separated(a, b, a) && !Separated(a, b, b);
        }

        static bool Separated(Vector2[] a, Vector2[] b, Vector2[] axesFrom)
        {
            for (int i = 0; i < 2; i++)
            {
                Vector2 edge = axesFrom[i + 1] - axesFrom[i];
                Vector2 axis = new Vector2(-edge.y, edge.x);
                float aMin = float.MaxValue, aMax = float.MinValue, bMin = float.MaxValue, bMax = float.MinValue;
                foreach (Vector2 p in a) { float d = Vector2.Dot(p, axis); aMin = Math.Min(aMin, d); aMax = Math.Max(aMax, d); }
                foreach (Vector2 p in b) { float d = Vector2.Dot(p, axis); bMin = Math.Min(bMin, d); bMax = Math.Max(bMax, d); }
                if (aMax < bMin || bMax < aMin) return true;
            }
            return false;
        }

        // The message goes to the collider's object and to the object of its Rigidbody2D.
        static void Dispatch(BoxCollider2D self, BoxCollider2D other, bool trigger)
        {
            Rigidbody2D body = self.attachedRigidbody;
            GameObject[] targets = body == null || body.gameObject == self.gameObject
                ? new[] { self.gameObject } : new[] { self.gameObject, body.gameObject };
            foreach (GameObject target in targets)
            {
                foreach (Component c in target.components.ToArray())
                {
                    if (!target.activeInHierarchy || !(c is MonoBehaviour mb)) continue;
                    if (trigger) Engine.Send(mb, "OnTriggerEnter2D", other);
                    else Engine.Send(mb, "OnCollisionEnter2D", new Collision2D { collider = other });
                }
            }
        }
    }
}
