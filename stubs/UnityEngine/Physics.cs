// Stand-in for the game engine's physics (UnityEngine): Rigidbody integration, box colliders and trigger messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force, Acceleration, Impulse, VelocityChange
    }

    // No gravity or drag (the ground is flat); inertia is taken as the mass about every axis, and
    // the spin is capped at 7 rad/s as in the engine.
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        Vector3 force;
        Vector3 torque;

        public void AddForce(Vector3 value, ForceMode mode)
        {
            velocity += Apply(ref force, value, mode);
        }

        public void AddForce(Vector3 value)
        {
            AddForce(value, ForceMode.Force);
        }

        public void AddTorque(Vector3 value, ForceMode mode)
        {
            angularVelocity += Apply(ref torque, value, mode);
        }

        // Force and Acceleration act over the next step; Impulse and VelocityChange at once.
        Vector3 Apply(ref Vector3 pending, Vector3 value, ForceMode mode)
        {
            Vector3 change = mode == ForceMode.Force || mode == ForceMode.Impulse ? value / mass : value;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
            {
                pending += change;
                return Vector3.zero;
            }
            return change;
        }

        internal void Integrate(float dt)
        {
            velocity += force * dt;
            angularVelocity += torque * dt;
            force = torque = Vector3.zero;
            transform.position += velocity * dt;
            if (angularVelocity.magnitude > 7f)
            {
                angularVelocity = angularVelocity.normalized * 7f;
            }
            float w = angularVelocity.magnitude;
            if (w > 1e-6f)
            {
                transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        /// <summary>
        /// Unlike the engine, where center and size belong to BoxCollider alone, every collider
        /// here is a box, so a WheelCollider overlaps as a box of size one rather than by its wheel
        /// radius.
        /// </summary>
        public Vector3 size = Vector3.one;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.GetComponent<Rigidbody>() != null)
                    {
                        return t.GetComponent<Rigidbody>();
                    }
                }
                return null;
            }
        }

        // The world-axis-aligned box around the collider's rotated and scaled box.
        internal Vector3[] Bounds()
        {
            Vector3[] box = new Vector3[] { transform.TransformPoint(center), Vector3.zero };
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f);
                Vector3 d = transform.TransformPoint(center + Vector3.Scale(size, corner)) - box[0];
                box[1] = new Vector3(Mathf.Max(box[1].x, Mathf.Abs(d.x)), Mathf.Max(box[1].y, Mathf.Abs(d.y)), Mathf.Max(box[1].z, Mathf.Abs(d.z)));
            }
            return box;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class WheelCollider : Collider
    {
    }

    public static class Physics
    {
        static readonly HashSet<int> ignored = new HashSet<int>();
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static int Key(int a, int b)
        {
            return System.Math.Min(a, b) * 32 + System.Math.Max(a, b);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignored.Contains(Key(layer1, layer2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore)
            {
                ignored.Add(Key(layer1, layer2));
            }
            else
            {
                ignored.Remove(Key(layer1, layer2));
            }
        }

        internal static void Clear()
        {
            ignored.Clear();
            touching.Clear();
        }

        // One fixed step: bodies move, then overlapping trigger pairs get Enter, Stay or Exit. As in
        // the engine, a pair needs a Rigidbody on one side, and colliders of one Rigidbody never meet.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Integrate(dt);
            }
            List<Collider> all = new List<Collider>(Object.FindObjectsOfType<Collider>());
            all.RemoveAll(c => !c.enabled);
            List<Vector3[]> boxes = all.ConvertAll(c => c.Bounds());
            List<Rigidbody> bodies = all.ConvertAll(c => c.attachedRigidbody);
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Vector3 d = boxes[i][0] - boxes[j][0];
                    Vector3 r = boxes[i][1] + boxes[j][1];
                    // Overlap compares the world-axis-aligned boxes from Bounds, so two rotated
                    // boxes can touch here where the engine's exact shape test would find a gap
                    // between them.
                    bool overlap = Mathf.Abs(d.x) <= r.x && Mathf.Abs(d.y) <= r.y && Mathf.Abs(d.z) <= r.z;
                    // Only trigger pairs are looked for: unlike the engine, solid colliders are
                    // never pushed apart and no OnCollisionEnter, Stay or Exit messages are ever
                    // sent.
                    if (overlap && (all[i].isTrigger || all[j].isTrigger) && (bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && !GetIgnoreLayerCollision(all[i].gameObject.layer, all[j].gameObject.layer))
                    {
                        now.Add(new KeyValuePair<Collider, Collider>(all[i], all[j]));
                    }
                }
            }
            HashSet<KeyValuePair<Collider, Collider>> before = touching;
            touching = now;
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                string message = before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                Notify(pair.Key, pair.Value, message);
                Notify(pair.Value, pair.Key, message);
            }
            foreach (KeyValuePair<Collider, Collider> pair in before)
            {
                if (!now.Contains(pair) && all.Contains(pair.Key) && all.Contains(pair.Value))
                {
                    Notify(pair.Key, pair.Value, "OnTriggerExit");
                    Notify(pair.Value, pair.Key, "OnTriggerExit");
                }
            }
        }

        // The collider's object hears of it and, when it is another, its Rigidbody's object too.
        static void Notify(Collider self, Collider other, string message)
        {
            if (self && other)
            {
                PlayerLoop.SendToObject(self.gameObject, message, other);
                Rigidbody body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject)
                {
                    PlayerLoop.SendToObject(body.gameObject, message, other);
                }
            }
        }
    }
}
