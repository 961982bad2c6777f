// Part of the stand-in for the Unity engine: the run-time loop (stand-in only; Unity's player does this part).
// A frame: Start calls, Update, coroutines, invokes, end-of-frame coroutines, destroys, a pending scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public static string ScriptListsPath = Path.Combine(AppContext.BaseDirectory, "Assets", "ScriptLists.txt");
        public static bool QuitRequested;
        public static GameObject[] Roots => roots.Where(r => r).ToArray();

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(Object, float)> timedDestroys = new List<(Object, float)>();
        internal static string pendingScene;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal class Invocation
        {
            internal readonly MonoBehaviour target;
            internal readonly string method;
            internal float due;
            internal readonly float rate;
            internal Invocation(MonoBehaviour target, string method, float due, float rate) { this.target = target; this.method = method; this.due = due; this.rate = rate; }
        }

        public static void Start(string sceneName) => LoadScene(sceneName);

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 1e-4f;
            while (Time.time < end) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            // Only Start and Update are called; Unity's player also calls FixedUpdate and
            // LateUpdate.
            foreach (MonoBehaviour s in scripts.ToArray())
                if (s.live && !s.started) { s.started = true; Call(s, "Start"); }
            foreach (MonoBehaviour s in scripts.ToArray())
                if (s.live && s.started) Call(s, "Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.AtEndOfFrame && c.Ready) c.Step();
            foreach (Invocation i in invokes.OrderBy(i => i.due).ToArray())
            {
                if (i.due > Time.time + 1e-4f || !invokes.Contains(i)) continue;
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                if (i.target) Call(i.target, i.method); else invokes.Remove(i);
            }
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.AtEndOfFrame) c.Step();
            coroutines.RemoveAll(c => c.done);
            destroyQueue.AddRange(timedDestroys.Where(d => d.Item2 <= Time.time + 1e-4f).Select(d => d.Item1));
            timedDestroys.RemoveAll(d => d.Item2 <= Time.time + 1e-4f);
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingScene != null) LoadScene(pendingScene);
        }

        // Destroys everything, kept objects too, and forgets all state: a fresh player in the same process.
        public static void Reset()
        {
            foreach (GameObject r in roots.ToArray()) DestroyNow(r);
            roots.Clear(); scripts.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); timedDestroys.Clear();
            pendingScene = null;
            QuitRequested = false;
            Time.time = 0; Time.frameCount = 0;
            ScriptLists.Clear();
            Resources.cache.Clear();
            PlayerPrefs.values = null;
        }

        static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject r in roots.ToArray()) if (!r.kept) DestroyNow(r);
            ScriptLists.BuildScene(name);
        }

        // Wakes or puts to sleep the scripts under g as their objects' activeInHierarchy now says.
        internal static void Refresh(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) (c as MonoBehaviour)?.Refresh();
            foreach (Transform t in g.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Subtree(g, all);
                foreach (GameObject x in all)
                    foreach (Component c in x.components.ToArray())
                        if (c is MonoBehaviour mb && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                foreach (GameObject x in all)
                {
                    foreach (Component c in x.components.ToArray()) Finish(c);
                    x.destroyed = true;
                }
                if (g.transform.parent != null) Drop(g.transform.parent.children, g.transform);
                Drop(roots, g);
            }
            else if (o is Component c)
            {
                // Ignored without a message here; Unity logs an error that a Transform can't be
                // destroyed.
                if (c is Transform) return;
                if (c is MonoBehaviour mb && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                Finish(c);
                Drop(c.gameObject.components, c);
            }
            else o.destroyed = true;
        }

        static void Finish(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                Drop(scripts, m);
                m.StopAllCoroutines();
                invokes.RemoveAll(i => ReferenceEquals(i.target, m));
            }
        }

        // By reference: a destroyed object equals null, and so every other destroyed one.
        internal static void Drop<T>(List<T> list, T item) where T : Object => list.RemoveAll(x => ReferenceEquals(x, item));

        static void Subtree(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform t in g.transform.children.ToArray()) Subtree(t.gameObject, all);
        }

        // Calls a script's method by name (private ones too), as Unity sends its messages; exceptions are printed.
        internal static bool Call(MonoBehaviour target, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = withArg ? Method(target.GetType(), name, 1) : null;
            if (m != null && arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) m = null;
            object[] args = m != null ? new[] { arg } : null;
            m ??= Method(target.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                if (m.Invoke(target, args) is IEnumerator routine && target.gameObject.activeInHierarchy) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        static MethodInfo Method(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return methods[key] = m;
        }
    }
}
