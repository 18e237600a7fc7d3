// Plain stand-in for the Unity engine: the frame loop that Unity runs. Engine is the stand-in's own
// class, not a Unity API: the host (the example, a test) resets the scene and steps frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        /// <summary>The assets of the project, by their path under Assets/.</summary>
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>An empty scene and project, as at the editor's start.</summary>
        public static void Reset()
        {
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            assets.Clear();
            ControlFreak2.CF2Input.pressed.Clear();
            Application.isEditor = true;
            Application.isPlaying = false;
        }

        /// <summary>
        /// One frame: Start once for each active, enabled MonoBehaviour that has not started, then
        /// Update, the engine's own components, one step of each coroutine, and the destroys.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Application.isPlaying = true;
            List<Behaviour> live = Live().OrderBy(Order).ToList();
            foreach (MonoBehaviour b in live.OfType<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start", null);
            }
            foreach (MonoBehaviour b in live.OfType<MonoBehaviour>().Where(IsLive))
            { Send(b, "Update", null); }
            foreach (Behaviour b in Live())
            { b.Tick(); }
            foreach (var c in coroutines.ToList())
            {
                if (!IsLive(c.owner) || !c.routine.MoveNext())
                { coroutines.Remove(c); }
            }
            ControlFreak2.CF2Input.pressed.Clear();
            foreach (Object o in pendingDestroy)
            {
                if (o is GameObject g)
                { g.Kill(); }
                else if (o is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            pendingDestroy.Clear();
            objects.RemoveAll(o => o.destroyed);
        }

        static IEnumerable<Behaviour> Live()
        {
            return Object.FindObjectsOfType<Behaviour>().Where(b => b.enabled).ToList();
        }

        static bool IsLive(Behaviour b)
        {
            return b.enabled && b.gameObject.activeInHierarchy;
        }

        static int Order(Behaviour b)
        {
            return b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
        }

        /// <summary>Calls a message; an exception in it is written to stderr, as Unity logs it.</summary>
        internal static void Send(MonoBehaviour b, string name, object value)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Fields | BindingFlags.DeclaredOnly);
                if (m == null)
                { continue; }
                try
                { m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null); }
                catch (TargetInvocationException e)
                { Console.Error.WriteLine(e.InnerException); }
                return;
            }
        }

        /// <summary>
        /// Makes a component or asset as Unity's serializer does: any constructor, and each null
        /// serialized field of a [Serializable] class type filled with a new instance.
        /// </summary>
        internal static T Create<T>()
        {
            T created = (T)Activator.CreateInstance(typeof(T), true);
            foreach (FieldInfo f in typeof(T).GetFields(Fields))
            {
                Type t = f.FieldType;
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                if (serialized && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && f.GetValue(created) == null)
                { f.SetValue(created, Activator.CreateInstance(t, true)); }
            }
            return created;
        }
    }
}
