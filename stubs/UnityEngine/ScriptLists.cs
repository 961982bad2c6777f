// Part of the stand-in for the Unity engine: reads the scenes' and prefabs' script lists (src/Assets/ScriptLists.txt)
// in place of Unity's scene and prefab files, builds scenes and prefabs from them, and makes the blank objects that
// a script's serialized fields would have held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class ScriptLists
    {
        class Entry { internal readonly List<(string path, string[] scripts)> lines = new List<(string, string[])>(); }

        static Dictionary<string, Entry> scenes, prefabs, fields;
        static Dictionary<string, int> arrays;
        static readonly Dictionary<string, GameObject> fieldPrefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly HashSet<Type> filling = new HashSet<Type>();
        static readonly List<Transform> listed = new List<Transform>();
        static List<Component> pending;

        internal static void Clear() { scenes = null; fieldPrefabs.Clear(); listed.Clear(); }

        static void Load()
        {
            if (scenes != null) return;
            scenes = new Dictionary<string, Entry>(); prefabs = new Dictionary<string, Entry>();
            fields = new Dictionary<string, Entry>(); arrays = new Dictionary<string, int>();
            if (!File.Exists(Player.ScriptListsPath)) { Debug.LogWarning("No script lists at " + Player.ScriptListsPath); return; }
            Entry cur = null;
            foreach (string raw in File.ReadAllLines(Player.ScriptListsPath))
            {
                int hash = raw.IndexOf('#');
                string line = hash >= 0 ? raw.Substring(0, hash) : raw;
                if (line.Trim().Length == 0) continue;
                if (char.IsWhiteSpace(line[0]))
                {
                    int colon = line.IndexOf(':');
                    if (cur != null && colon > 0)
                        cur.lines.Add((line.Substring(0, colon).Trim(), line.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)));
                    continue;
                }
                string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                cur = new Entry();
                if (w[0] == "scene") scenes[w[1]] = cur;
                else if (w[0] == "prefab") prefabs[w[1]] = cur;
                else if (w[0] == "field") fields[w[1]] = cur;
                else if (w[0] == "array") { arrays[w[1]] = int.Parse(w[2]); cur = null; }
            }
        }

        internal static void BuildScene(string name)
        {
            Load();
            if (!scenes.TryGetValue(name, out Entry e)) { Debug.LogError("Scene '" + name + "' is not in the script lists"); return; }
            var made = new List<GameObject>();
            Build(e, null, made);
            foreach (GameObject r in made) { r.detached = false; Player.roots.Add(r); }
            foreach (GameObject r in made) Player.Refresh(r);
        }

        // A prefab given by a Resources path: detached, never woken; a blank one when it isn't listed.
        internal static GameObject BuildPrefab(string path)
        {
            Load();
            var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true);
            if (prefabs.TryGetValue(path, out Entry e)) Build(e, root, null);
            return root;
        }

        internal static bool HasPrefab(string path) { Load(); return prefabs.ContainsKey(path); }

        // Makes the objects on the paths and adds their scripts; the new scripts' blank fields are filled afterwards,
        // so that objects the lists name are found first.
        static void Build(Entry e, GameObject prefabRoot, List<GameObject> sceneRoots)
        {
            List<Component> saved = pending;
            pending = new List<Component>();
            foreach (var (path, names) in e.lines)
            {
                Transform t;
                if (prefabRoot != null) t = path == "." ? prefabRoot.transform : prefabRoot.transform.Find(path);
                else
                {
                    string[] segs = path.Split('/', 2);
                    GameObject root = sceneRoots.Find(r => r.name == segs[0]);
                    if (root == null) sceneRoots.Add(root = new GameObject(segs[0], true));
                    t = segs.Length > 1 ? root.transform.Find(segs[1]) : root.transform;
                }
                listed.Add(t);
                foreach (string name in names)
                {
                    // Animator(State=Method,…): the events its clips raise (the animations themselves are art, not written).
                    string[] n = name.TrimEnd(')').Split('(', ',');
                    Type type = Resolve(n[0]);
                    if (type == null) Debug.LogError("Script '" + n[0] + "' on " + path + " is not a known component");
                    else if (t.gameObject.AddComponent(type) is Animator animator) animator.events = n.Skip(1).ToArray();
                }
            }
            List<Component> made = pending;
            pending = saved;
            foreach (Component c in made) Fill(c);
        }

        /// <summary>
        /// A script is found by its class name alone: the first non-abstract Component type of that
        /// name in the loaded assemblies, looked up again after every DLL beside the program is
        /// loaded. Unity binds a script by its asset reference instead.
        /// </summary>
        static Type Resolve(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            for (int pass = 0; t == null && pass < 2; pass++)
            {
                if (pass == 1)
                    foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                        try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
                t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                    .FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
            }
            return types[name] = t;
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); }
        }

        // Each serialized field of an engine-object type that is still null gets a blank object (a child named after
        // the field, a listed detached prefab, or a blank placeholder); arrays and lists get the listed length.
        internal static void Fill(Component c)
        {
            Type type = c.GetType();
            if (type.Assembly == typeof(Object).Assembly) return;
            if (pending != null) { pending.Add(c); return; }
            bool added = filling.Add(type);
            try
            {
                for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!Object.Serialized(f)) continue;
                        Type ft = f.FieldType;
                        object v = f.GetValue(c);
                        Type elem = ft.IsArray ? ft.GetElementType()
                            : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                        if (typeof(Object).IsAssignableFrom(ft))
                        {
                            // A serialized engine-object field that is still null gets a blank
                            // object here: a child, a listed prefab or a placeholder. Unity leaves
                            // an unassigned reference null.
                            if (!(v as Object)) f.SetValue(c, Blank(c, f.Name, ft));
                        }
                        else if (elem != null && typeof(Object).IsAssignableFrom(elem) && (v == null || ((IList)v).Count == 0))
                        {
                            // Empty arrays and lists of engine objects get as many blanks as the
                            // lists give for the field, where Unity fills them from the saved
                            // scene or prefab.
                            int n = Lookup(arrays, type, f.Name);
                            if (v != null && n == 0) continue;
                            IList list = ft.IsArray ? Array.CreateInstance(elem, n) : (IList)Activator.CreateInstance(ft);
                            for (int i = 0; i < n; i++)
                            {
                                object b = Blank(c, f.Name + i, elem);
                                if (ft.IsArray) list[i] = b; else list.Add(b);
                            }
                            f.SetValue(c, list);
                        }
                    }
            }
            finally { if (added) filling.Remove(type); }
        }

        static Object Blank(Component owner, string field, Type ft)
        {
            if (filling.Contains(ft)) return null;
            string key = Key(fields, owner.GetType(), field);
            if (key != null)
            {
                if (!fieldPrefabs.TryGetValue(key, out GameObject prefab))
                {
                    fieldPrefabs[key] = prefab = new GameObject(field, true);
                    Build(fields[key], prefab, null);
                }
                return Of(prefab, ft);
            }
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                return Of((owner.transform.children.Find(x => x.name == field) ?? Listed(owner.transform, field) ?? owner.transform.NewChild(field)).gameObject, ft);
            return Resources.Placeholder(ft, field);
        }

        // An object that the lists name after the field deeper under its owner (inside a panel).
        static Transform Listed(Transform owner, string field)
        {
            foreach (Transform t in listed)
                if (t && t.name == field)
                    for (Transform p = t; p; p = p.parent)
                        if (p.parent == owner) return t;
            return null;
        }

        static Object Of(GameObject g, Type ft)
        {
            if (ft == typeof(GameObject)) return g;
            if (!typeof(Component).IsAssignableFrom(ft)) return null;
            return g.Existing(ft) ?? (ft.IsAbstract ? null : g.AddComponent(ft));
        }

        static string Key<T>(Dictionary<string, T> d, Type type, string field)
        {
            Load();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (d.ContainsKey(t.Name + "." + field)) return t.Name + "." + field;
            return null;
        }

        static int Lookup(Dictionary<string, int> d, Type type, string field)
        {
            string key = Key(d, type, field);
            return key != null ? d[key] : 0;
        }
    }
}
