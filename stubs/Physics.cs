// Stand-in for the Unity engine's 2D and 3D physics (not Unity itself): plain integration, edge
// lines that hold bodies up, axis-aligned boxes for triggers and point queries. No solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public float mass = 1f;
        public Vector2 centerOfMass;
        public float rotation;
        internal readonly HashSet<EdgeCollider2D> touching = new HashSet<EdgeCollider2D>();

        public void MoveRotation(float angle) { rotation = angle; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // Velocity changes at once, unlike Unity, which applies added force in the next
            // physics step.
            velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            angularVelocity += torque / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parentT)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (!(body is null)) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 centre = (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
            Vector2 half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) / 2f;
            min = centre - half;
            max = centre + half;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        /// <summary>The height of the line at this x, and its upward normal, where the line spans x.</summary>
        internal bool LineAt(float x, out float y, out Vector2 normal)
        {
            y = 0;
            normal = new Vector2(0, 1);
            Vector2 o = transform.position;
            int n = points.Length;
            if (n < 2 || x < points[0].x + o.x || x > points[n - 1].x + o.x) return false;
            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (points[mid].x + o.x <= x) lo = mid; else hi = mid;
            }
            Vector2 a = points[lo] + o, b = points[hi] + o;
            float t = b.x == a.x ? 0f : (x - a.x) / (b.x - a.x);
            y = a.y + (b.y - a.y) * t;
            normal = new Vector2(-(b.y - a.y), b.x - a.x).normalized;
            return true;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear() { overlapping.Clear(); }

        /// <summary>With a zero direction: the first enabled box that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored even when it is not zero, and only boxes are tested, unlike
            // Unity, which casts along the direction against every collider shape.
            foreach (Component c in Engine.components)
            {
                if (!(c is BoxCollider2D box) || !box.Live) continue;
                box.Bounds(out Vector2 min, out Vector2 max);
                if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y)
                    return new RaycastHit2D { collider = box };
            }
            return new RaycastHit2D();
        }

        internal static void Step(float dt)
        {
            List<EdgeCollider2D> edges = new List<EdgeCollider2D>();
            List<BoxCollider2D> boxes = new List<BoxCollider2D>();
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (Component c in Engine.components)
            {
                if (c.destroyed || !c.gameObject.activeInHierarchy) continue;
                if (c is EdgeCollider2D edge && edge.enabled) edges.Add(edge);
                else if (c is BoxCollider2D box && box.enabled) boxes.Add(box);
                else if (c is Rigidbody2D body) bodies.Add(body);
                else if (c is Rigidbody body3D) body3D.Step(dt);
            }
            foreach (Rigidbody2D body in bodies)
                if (!body.isKinematic) Move(body, edges, dt);
            Triggers(boxes);
        }

        static void Move(Rigidbody2D body, List<EdgeCollider2D> edges, float dt)
        {
            body.velocity += new Vector2(0, -9.81f * body.gravityScale * dt);
            Vector3 pos = body.transform.position;
            pos.x += body.velocity.x * dt;
            pos.y += body.velocity.y * dt;
            body.rotation += body.angularVelocity * dt;
            foreach (EdgeCollider2D edge in edges)
            {
                bool contact = false;
                // Only the body's position is held above the line, not its colliders' shapes,
                // unlike Unity, where the shapes collide.
                if (edge.LineAt(pos.x, out float y, out Vector2 normal))
                {
                    if (pos.y < y)
                    {
                        pos.y = y;
                        float into = body.velocity.x * normal.x + body.velocity.y * normal.y;
                        if (into < 0) body.velocity -= normal * into;
                        body.angularVelocity = 0;
                    }
                    contact = pos.y <= y + 0.05f;
                }
                body.transform.position = pos;
                // Enter and exit messages reach only the body's object, unlike Unity, which also
                // sends them to the edge's object.
                if (contact && body.touching.Add(edge))
                {
                    Collision2D collision = new Collision2D { gameObject = edge.gameObject, contacts = new[] { new ContactPoint2D { point = new Vector2(pos.x, y) } } };
                    Engine.SendToObject(body.gameObject, "OnCollisionEnter2D", collision);
                }
                else if (!contact && body.touching.Remove(edge))
                {
                    Engine.SendToObject(body.gameObject, "OnCollisionExit2D", new Collision2D { gameObject = edge.gameObject, contacts = new ContactPoint2D[0] });
                }
            }
            body.transform.position = pos;
            body.transform.rotation = Quaternion.Euler(0, 0, body.rotation);
        }

        /// <summary>A body's box that starts to overlap a trigger box: OnTriggerEnter2D to both objects.</summary>
        static void Triggers(List<BoxCollider2D> boxes)
        {
            int n = boxes.Count;
            Rigidbody2D[] owner = new Rigidbody2D[n];
            Vector2[] min = new Vector2[n], max = new Vector2[n];
            for (int i = 0; i < n; i++)
            {
                owner[i] = boxes[i].Body;
                boxes[i].Bounds(out min[i], out max[i]);
            }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (owner[i] == owner[j] && !(owner[i] is null)) continue;
                    bool iTrigger = boxes[i].isTrigger && !(owner[j] is null), jTrigger = boxes[j].isTrigger && !(owner[i] is null);
                    if (!iTrigger && !jTrigger) continue;
                    if (min[i].x > max[j].x || min[j].x > max[i].x || min[i].y > max[j].y || min[j].y > max[i].y) continue;
                    (Collider2D, Collider2D) pair = iTrigger ? (boxes[i], boxes[j]) : (boxes[j], boxes[i]);
                    now.Add(pair);
                    if (!overlapping.Contains(pair)) entered.Add(pair);
                }
            // Pairs that part are dropped with no OnTriggerExit2D, and OnTriggerStay2D is never
            // sent, unlike Unity, which sends both.
            overlapping = now;
            foreach ((Collider2D trigger, Collider2D other) in entered)
            {
                if (trigger.Live && other.Live) Engine.SendToObject(trigger.gameObject, "OnTriggerEnter2D", other);
                if (trigger.Live && other.Live) Engine.SendToObject(other.gameObject, "OnTriggerEnter2D", trigger);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float step = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
            velocity += force * step / (mode == ForceMode.Force || mode == ForceMode.Impulse ? mass : 1f);
        }

        /// <summary>
        /// Torque is divided by mass and applied at once, unlike Unity, which uses the inertia
        /// tensor in the next physics step.
        /// </summary>
        public void AddTorque(Vector3 torque) { angularVelocity += torque * Time.fixedDeltaTime / mass; }

        /// <summary>Falls and moves; nothing more.</summary>
        internal void Step(float dt)
        {
            velocity += new Vector3(0, -9.81f * dt, 0);
            transform.position = transform.position + velocity * dt;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>The ray against the box's plane facing the camera, at its world z, inside its size.</summary>
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 centre = transform.position, scale = transform.lossyScale;
            if (!enabled || ray.direction.z == 0) return false;
            float distance = (centre.z - ray.origin.z) / ray.direction.z;
            if (distance < 0 || distance > maxDistance) return false;
            Vector3 point = ray.GetPoint(distance);
            // The box's rotation and depth are ignored, unlike Unity, which tests the whole
            // oriented box.
            if (Math.Abs(point.x - centre.x) > Math.Abs(size.x * scale.x) / 2 || Math.Abs(point.y - centre.y) > Math.Abs(size.y * scale.y) / 2)
                return false;
            hitInfo = new RaycastHit { point = point };
            return true;
        }
    }
}
