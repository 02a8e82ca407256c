// Stand-in of the Unity engine: resources, registered by the host as a built player's data would hold them.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Add(string path, Object obj)
        {
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                go.Collect(all);
                foreach (GameObject g in all)
                {
                    g.asset = true;
                    StandIn.objects.Remove(g);
                }
            }
            assets[path] = obj;
        }

        public static Object Load(string path) { return assets.TryGetValue(path, out Object obj) ? obj : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        /// <summary>
        /// Does nothing here, while Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        internal static void Clear() { assets.Clear(); }
    }
}
