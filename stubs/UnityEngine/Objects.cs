// Stand-in for the Unity engine: objects, game objects, components and scripts, with Unity's
// "a destroyed object is null" rule. Not Unity's code; written from what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Equals compares references only, so a destroyed object is not Equal to null here,
        /// although == treats it as null; Unity's Equals follows the same null rule as ==.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Removes the object (a game object with its children) at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (Alive(obj)) Engine.destroyQueue.Add(obj);
        }

        /// <summary>Clones a game object with its children and components into the scene.</summary>
        public static Object Instantiate(Object original)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Component c = original as Component;
            GameObject go = Engine.Clone(c ? c.gameObject : (GameObject)original, false);
            go.name += "(Clone)";
            return c ? go.GetComponent(c.GetType()) : go;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                Component c = go.GetComponent(type);
                if (c) return c;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool isPrefab;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        internal bool inScene
        {
            get { Transform t = transform; while (t.parent != null) t = t.parent; return !t.gameObject.isPrefab && !destroyed; }
        }

        /// <summary>The object's own active flag; activating it wakes the scripts that now run.</summary>
        public bool active
        {
            get { return activeSelf; }
            set { activeSelf = value; if (value) Engine.AwakeTree(this); }
        }

        public void SetActiveRecursively(bool state)
        {
            activeSelf = state;
            for (int i = 0; i < transform.GetChildCount(); i++)
                transform.GetChild(i).gameObject.SetActiveRecursively(state);
            if (state) Engine.AwakeTree(this);
        }

        /// <summary>
        /// Any string is accepted and compared as it is; Unity rejects a tag that is not defined
        /// with an error.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Engine.Wake(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            for (int i = 0; c == null && i < transform.GetChildCount(); i++)
                c = transform.GetChild(i).gameObject.GetComponentInChildren(type);
            return c;
        }
        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Engine.Tree(this))
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T && !c.destroyed) list.Add((T)c);
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An unknown tag just yields an empty array here, and FindGameObjectWithTag then gives
            // null; Unity throws for a tag that is not defined.
            return Engine.SceneObjects().FindAll(go => go.tag == tag).ToArray();
        }

        public void SendMessage(string method) { Engine.Send(this, method, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, object value) { Engine.Send(this, method, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, SendMessageOptions options) { Engine.Send(this, method, null, false, options); }
        public void BroadcastMessage(string method) { Engine.Broadcast(this, method, null, false, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string method, object value) { Engine.Broadcast(this, method, value, true, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string method, SendMessageOptions options) { Engine.Broadcast(this, method, null, false, options); }
        public void SendMessageUpwards(string method, object value) { Engine.Upwards(this, method, value); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Collider collider { get { return gameObject.collider; } }
        public Camera camera { get { return gameObject.camera; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
        public GUITexture guiTexture { get { return gameObject.guiTexture; } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public void SendMessage(string method) { gameObject.SendMessage(method); }
        public void SendMessage(string method, object value) { gameObject.SendMessage(method, value); }
        public void BroadcastMessage(string method, object value) { gameObject.BroadcastMessage(method, value); }

        /// <summary>Copies the inspector state of a component being cloned.</summary>
        internal virtual void CopyFrom(Component src, Func<object, object> remap)
        {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Copied(f)) f.SetValue(this, remap(f.GetValue(src)));
        }
        internal virtual bool Copied(FieldInfo f) { return true; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // A script's public fields are cloned, as the inspector keeps them.
        internal override bool Copied(FieldInfo f)
        {
            if (f.DeclaringType.Assembly == typeof(MonoBehaviour).Assembly) return f.Name == "enabled";
            // For fields that scripts declare, only public fields that are not readonly and not
            // marked NonSerialized are copied; unlike Unity, a private field marked SerializeField
            // is not cloned, and no check is made that the field's type is one Unity can
            // serialize. Of the fields declared in this assembly, only enabled is copied.
            return f.IsPublic && !f.IsNotSerialized && !f.IsInitOnly;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this, routine = routine };
            Engine.Step(co);
            return co;
        }

        public Coroutine StartCoroutine(string method, object value)
        {
            return StartCoroutine((IEnumerator)Engine.Call(this, Engine.Find(GetType(), method, true), value, true));
        }

        public void Invoke(string method, float time)
        {
            Engine.invokes.Add(new Engine.Timed { owner = this, method = method, at = Engine.now + time });
        }
    }
}
