// Part of the stand-in for the Unity engine: Resources.Load gives the listed prefab (built once, never woken),
// a blank prefab, or a blank placeholder for art and audio.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // Untyped, a path that no prefab is listed under is art: a blank texture.
        public static Object Load(string path) => Load(path, ScriptLists.HasPrefab(path) ? typeof(GameObject) : typeof(Texture2D));

        static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object o) && o) return o;
            return cache[(path, type)] = type == typeof(GameObject) ? ScriptLists.BuildPrefab(path) : Placeholder(type, path.Substring(path.LastIndexOf('/') + 1));
        }

        internal static Object Placeholder(Type type, string name)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var o = (Object)(ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type));
            o.name = name;
            return o;
        }
    }
}
