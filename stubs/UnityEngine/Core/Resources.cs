// Stand-in for UnityEngine.Resources: what the host registered under a path, else a cached blank placeholder of the asked type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        internal static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            if (registered.TryGetValue(path, out o))
            {
                if (systemTypeInstance.IsInstanceOfType(o)) return o;
                var go = o as GameObject;
                return go != null && typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
            }
            // Unity returns null for a path with no asset, but this stub returns a blank object of
            // the asked type, cached per path and type.
            string key = path + "|" + systemTypeInstance.FullName;
            if (!placeholders.TryGetValue(key, out o))
            {
                o = Engine.Blank(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
                placeholders[key] = o;
            }
            return o;
        }
    }
}
