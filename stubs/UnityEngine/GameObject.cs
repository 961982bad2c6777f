// Part of the stand-in for the Unity engine: GameObject (active flags, components, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool detached, kept;
        public bool activeSelf { get; internal set; } = true;
        /// <summary>
        /// Unchecked here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { Player.roots.Add(this); }
        internal GameObject(string name, bool detached)
        {
            this.name = name;
            this.detached = detached;
            // Every new object gets a RectTransform here, where Unity gives a plain Transform.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : !detached);
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Player.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type) => Attach(type, true);

        // Creates a component here; honours RequireComponent; fills its blank fields and wakes it unless cloning.
        internal Component Attach(Type type, bool fresh)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            if (fresh)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type t in r.types)
                        if (Existing(t) == null) Attach(t, true);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (fresh)
            {
                ScriptLists.Fill(c);
                if (c is MonoBehaviour mb) mb.Refresh();
            }
            return c;
        }

        // Puts a new tree (a clone) under the parent or at the root, then wakes it.
        internal void Attach(Transform parent)
        {
            if (parent != null) transform.SetParent(parent, false, false);
            else Player.roots.Add(this);
            detached = false;
            Player.Refresh(this);
        }

        internal Component Existing(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);

        public T GetComponent<T>()
        {
            Component c = Existing(typeof(T));
            // Unlike Unity, which returns null when the object has no such component, this adds
            // one whenever T is a concrete component type.
            if (c == null && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract) c = AddComponent(typeof(T));
            return c is T t ? t : default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (Transform c in g.transform.children.ToArray()) Collect(c.gameObject, includeInactive, list);
        }

        // Only active objects of the loaded scene and the kept ones; a name, or a path of names.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (GameObject r in Player.roots.ToArray())
            {
                GameObject g = Search(r, path, name.StartsWith("/"));
                if (g != null) return g;
            }
            return null;
        }

        static GameObject Search(GameObject g, string[] path, bool rooted)
        {
            if (!g.activeInHierarchy) return null;
            Transform t = g.transform;
            int i = path.Length - 1;
            for (; i >= 0 && t != null && t.name == path[i]; i--) t = t.parent;
            if (i < 0 && (!rooted || t == null)) return g;
            foreach (Transform c in g.transform.children.ToArray())
            {
                GameObject f = Search(c.gameObject, path, rooted);
                if (f != null) return f;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                received |= Player.Call(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
