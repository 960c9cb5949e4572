// Stand-in for the Unity engine's physics, kept plain: colliders are boxes of their object's world
// scale, CharacterController.Move and non-kinematic rigidbodies stop at solid colliders, and triggers
// report overlaps starting and ending. Not Unity's code; written from what the scripts call.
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

        /// <summary>Falls with gravity and moves by its velocity, a stopped axis's velocity set to 0.</summary>
        internal void Step()
        {
            velocity += Physics.gravity * Time.deltaTime;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            Vector3 motion = velocity * Time.deltaTime;
            Collider c = collider;
            if (!c || !c.enabled)
            {
                transform.position += motion;
                return;
            }
            Collider[] stops = c.Sweep(motion, true);
            if (stops[0] != null) velocity.x = 0;
            if (stops[1] != null) velocity.y = 0;
            if (stops[2] != null) velocity.z = 0;
        }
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

        /// <summary>Moves the object axis by axis, stopping at enabled solid colliders in the way other than
        /// those of its own body, and, for a rigidbody, at one it is already inside when moving towards its
        /// centre; gives the collider that stopped each axis, or null.</summary>
        internal Collider[] Sweep(Vector3 motion, bool body)
        {
            Collider[] stops = new Collider[3];
            List<Collider> solids = Physics.Colliders().FindAll(c => !c.isTrigger && c != this && !Physics.SameBody(this, c));
            for (int axis = 0; axis < 3; axis++)
            {
                float d = Get(motion, axis);
                if (d == 0) continue;
                foreach (Collider c in solids)
                {
                    if (!Overlaps(c, (axis + 1) % 3) || !Overlaps(c, (axis + 2) % 3)) continue;
                    if (Overlaps(c, axis))
                    {
                        if (body && (Get(c.min, axis) + Get(c.max, axis) - Get(min, axis) - Get(max, axis)) * d > 0) { d = 0; stops[axis] = c; }
                        continue;
                    }
                    float gap = d > 0 ? Get(c.min, axis) - Get(max, axis) : Get(c.max, axis) - Get(min, axis);
                    if (d > 0 ? gap < -1e-3f || gap > d : gap > 1e-3f || gap < d) continue;
                    d = d > 0 ? Math.Max(gap, 0) : Math.Min(gap, 0);
                    stops[axis] = c;
                }
                Vector3 p = transform.position;
                if (axis == 0) p.x += d; else if (axis == 1) p.y += d; else p.z += d;
                transform.position = p;
            }
            return stops;
        }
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
            Collider[] stops = Sweep(motion, false);
            for (int axis = 0; axis < 3; axis++)
                if (stops[axis] != null)
                    flags |= axis != 1 ? CollisionFlags.Sides : motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            Vector3 dir = motion;
            dir.Normalize();
            foreach (Collider c in stops)
                if (c != null) Engine.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = c, moveDirection = dir }, true, SendMessageOptions.DontRequireReceiver);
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

        /// <summary>Moves the non-kinematic rigidbodies of the scene.</summary>
        internal static void Move()
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                Rigidbody r = go.rigidbody;
                if (r && !r.isKinematic) r.Step();
            }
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
        internal static bool SameBody(Collider a, Collider b)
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
