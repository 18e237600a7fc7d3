// Plain stand-in for the Unity engine: objects, game objects, components and the scene they live in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>A deep copy of a game object with its components and children, named "(Clone)".</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only game objects can be copied here: passing a component throws
            // InvalidCastException. Unity instead copies the component's whole game object and
            // returns the matching component.
            GameObject source = (GameObject)(Object)original;
            return (T)(Object)GameObject.Copy(source, true, source.name + "(Clone)");
        }

        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            Engine.pendingDestroy.Add(obj);
        }

        /// <summary>The components of type T on the active objects of the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            { return IsNull(a) && IsNull(b); }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            if (inScene)
            { Engine.objects.Add(this); }
        }

        public Transform transform { get; }
        public bool isStatic { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes here, while Unity also calls OnEnable or OnDisable on the
            // object's scripts.
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Attach(Engine.Create<T>());
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>The first active object of the scene with that name.</summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>Calls the method of that name, of any visibility, on each MonoBehaviour of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            { Engine.Send(b, methodName, value); }
        }

        Component Attach(Component c)
        {
            c.gameObject = this;
            if (c is MonoBehaviour b)
            { b.started = false; }
            components.Add(c);
            return c;
        }

        /// <summary>
        /// Copies the hierarchy, then points every reference to an object inside it at its copy.
        /// Objects outside the scene are assets, such as saved prefabs.
        /// </summary>
        internal static GameObject Copy(GameObject original, bool inScene, string name)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, inScene, copies);
            copy.name = name;
            foreach (Component c in copies.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(Engine.Fields | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        // Only fields that hold an Object directly are repointed. References
                        // inside lists or arrays still point at the originals, whereas Unity
                        // repoints those too.
                        if (field.GetValue(c) is Object o && copies.TryGetValue(o, out Object inner))
                        { field.SetValue(c, inner); }
                    }
                }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, bool inScene, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name, inScene) { active = original.active, isStatic = original.isStatic };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            if (parent == null)
            {
                copy.transform.position = original.transform.position;
                copy.transform.rotation = original.transform.rotation;
            }
            else
            {
                copy.transform.parent = parent;
                copy.transform.localPosition = original.transform.localPosition;
                copy.transform.localRotation = original.transform.localRotation;
            }
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            { copies[c] = copy.Attach(c.Clone()); }
            foreach (Transform child in original.transform.children)
            { CopyTree(child.gameObject, copy.transform, inScene, copies); }
            return copy;
        }

        internal void Kill()
        {
            destroyed = true;
            transform.parent?.children.Remove(transform);
            foreach (Transform child in transform.children.ToList())
            { child.gameObject.Kill(); }
            foreach (Component c in components)
            { c.destroyed = true; }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            // A shallow copy, so a list or array field is shared between original and clone.
            // Unity's Instantiate gives the clone its own copy of serialized collections.
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here; in Unity, setting it also calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;

        /// <summary>The engine's own work for this component, once a frame after the scripts' Update.</summary>
        internal virtual void Tick() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs to the first yield now, then one step a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            { Engine.coroutines.Add((this, routine)); }
            return new Coroutine();
        }
    }

    public sealed class Coroutine { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return Engine.Create<T>();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
