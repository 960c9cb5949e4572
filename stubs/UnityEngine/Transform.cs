// Stand-in for the Unity engine: the transform tree (position, rotation, scale, parent and
// children). Not Unity's code; written from what the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores each transform's local position, rotation and scale, and works out world values by
    /// walking up the parent chain. The parent setter re-expresses the old world values under the
    /// new parent, and SetParent updates the child lists of both the old and the new parent.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal override void CopyFrom(Component src, Func<object, object> remap)
        {
            Transform t = (Transform)src;
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
        }

        /// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                SetParent(value);
                position = pos;
                localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * rot : rot;
                localScale = _parent ? Div(scale, _parent.lossyScale) : scale;
            }
        }

        internal void SetParent(Transform p)
        {
            if (!ReferenceEquals(_parent, null)) _parent.children.Remove(this);
            _parent = p;
            if (p) p.children.Add(this);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public Vector3 lossyScale { get { return _parent ? Vector3.Scale(_parent.lossyScale, localScale) : localScale; } }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent ? _parent.TransformPoint(q) : q;
        }

        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 q = _parent ? _parent.InverseTransformPoint(w) : w;
            return Div(Quaternion.Inverse(localRotation) * (q - localPosition), localScale);
        }

        public Vector3 position
        {
            get { return _parent ? _parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = _parent ? _parent.InverseTransformPoint(value) : value; }
        }

        /// <summary>
        /// Read-only and internal in this stub, unlike Unity, where Transform.rotation is public
        /// and can be set.
        /// </summary>
        internal Quaternion rotation { get { return _parent ? _parent.rotation * localRotation : localRotation; } }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Translate(Vector3 v) { Translate(v, Space.Self); }
        public void Translate(Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }

        /// <summary>Turns about a local axis by an angle in radians.</summary>
        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
        }

        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int i) { return children[i]; }
    }
}
