// Stand-in for the Unity engine's physics, kept plain: colliders are boxes of their object's world
// scale, CharacterController.Move stops at solid colliders, and triggers report overlaps starting and
// ending. Not Unity's code; written from what the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.rigidbody) return t.rigidbody;
                return null;
            }
        }

        internal Vector3 min { get { return transform.position - Size() * 0.5f; } }
        internal Vector3 max { get { return transform.position + Size() * 0.5f; } }
        Vector3 Size()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        internal static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        /// <summary>Whether the boxes overlap on an axis by more than a hair.</summary>
        internal bool Overlaps(Collider o, int axis)
        {
            return Get(max, axis) - Get(o.min, axis) > 1e-4f && Get(o.max, axis) - Get(min, axis) > 1e-4f;
        }

        internal bool Overlaps(Collider o) { return Overlaps(o, 0) && Overlaps(o, 1) && Overlaps(o, 2); }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public Vector3 moveDirection;
    }

    public class CharacterController : Collider
    {
        public bool isGrounded;

        /// <summary>Moves axis by axis, stopping at enabled solid colliders in the way.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            List<Collider> hits = new List<Collider>();
            List<Collider> solids = Physics.Colliders().FindAll(c => !c.isTrigger && c != this);
            for (int axis = 0; axis < 3; axis++)
            {
                float d = Get(motion, axis);
                if (d == 0) continue;
                Collider stop = null;
                foreach (Collider c in solids)
                {
                    if (!Overlaps(c, (axis + 1) % 3) || !Overlaps(c, (axis + 2) % 3) || Overlaps(c, axis)) continue;
                    float gap = d > 0 ? Get(c.min, axis) - Get(max, axis) : Get(c.max, axis) - Get(min, axis);
                    if (d > 0 ? gap < -1e-3f || gap > d : gap > 1e-3f || gap < d) continue;
                    d = d > 0 ? Math.Max(gap, 0) : Math.Min(gap, 0);
                    stop = c;
                }
                Vector3 p = transform.position;
                if (axis == 0) p.x += d; else if (axis == 1) p.y += d; else p.z += d;
                transform.position = p;
                if (stop == null) continue;
                hits.Add(stop);
                flags |= axis != 1 ? CollisionFlags.Sides : motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
            }
            isGrounded = (flags & CollisionFlags.Below) != 0;
            Vector3 dir = motion;
            dir.Normalize();
            foreach (Collider c in hits)
                Engine.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = c, moveDirection = dir }, true, SendMessageOptions.DontRequireReceiver);
            return flags;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get { return new Vector3(0, -9.81f, 0); } }
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                Collider c = go.collider;
                if (c && c.enabled) list.Add(c);
            }
            return list;
        }

        /// <summary>Sends OnTriggerEnter/OnTriggerExit to both objects when a trigger starts or stops overlapping;
        /// as in Unity, a collider disabled or deactivated inside a trigger sends no exit.</summary>
        internal static void Step()
        {
            List<Collider> all = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && !SameBody(all[i], all[j]) && all[i].Overlaps(all[j]))
                        now.Add((all[i], all[j]));
            foreach ((Collider, Collider) p in now)
                if (!touching.Contains(p)) Tell(p, "OnTriggerEnter");
            foreach ((Collider, Collider) p in touching)
                if (!now.Contains(p) && all.Contains(p.Item1) && all.Contains(p.Item2)) Tell(p, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>Colliders of one rigidbody do not touch each other.</summary>
        static bool SameBody(Collider a, Collider b)
        {
            Rigidbody r = a.attachedRigidbody;
            return r && r == b.attachedRigidbody;
        }

        static void Tell((Collider, Collider) p, string message)
        {
            if (p.Item1) Engine.Send(p.Item1.gameObject, message, p.Item2, true, SendMessageOptions.DontRequireReceiver);
            if (p.Item2) Engine.Send(p.Item2.gameObject, message, p.Item1, true, SendMessageOptions.DontRequireReceiver);
        }
    }
}
