// Stand-in for Unity's engine: Resources.Load from the Resources folder beside the binaries.
// Prefabs are plain JSON (<path>.prefab.json, see DESIGN.md); other files load as TextAsset;
// art is a blank placeholder named after its path. Paths are matched without case, like Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Load builds a lowercase index of the Resources folder once, then caches each result by path
    /// and type, so later calls give the same object while it still tests true.
    /// </summary>
    public static class Resources
    {
        static Dictionary<string, string> files;
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static string RootFolder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static Dictionary<string, string> Files
        {
            get
            {
                if (files == null)
                {
                    files = new Dictionary<string, string>();
                    if (Directory.Exists(RootFolder))
                        foreach (string f in Directory.GetFiles(RootFolder, "*", SearchOption.AllDirectories))
                        {
                            string rel = f.Substring(RootFolder.Length + 1).Replace('\\', '/').ToLowerInvariant();
                            files[rel] = f;
                        }
                }
                return files;
            }
        }

        static string Key(string path) { return path.Replace('\\', '/').Trim('/').ToLowerInvariant(); }

        static string FindFile(string path, bool prefab)
        {
            string key = Key(path);
            if (prefab)
            {
                string f;
                return Files.TryGetValue(key + ".prefab.json", out f) ? f : null;
            }
            return Files.Where(kv => !kv.Key.EndsWith(".prefab.json") && (kv.Key == key || kv.Key.StartsWith(key + ".")))
                .Select(kv => kv.Value).FirstOrDefault();
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string cacheKey = Key(path) + "|" + systemTypeInstance.Name;
            Object cached;
            if (loaded.TryGetValue(cacheKey, out cached) && cached) return cached;
            Object result = null;
            bool wantsPrefab = systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(Object);
            string prefabFile = wantsPrefab ? FindFile(path, true) : null;
            if (prefabFile != null)
            {
                GameObject go = PrefabLoader.Load(prefabFile);
                result = systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object) ? (Object)go : go.GetComponent(systemTypeInstance);
            }
            else if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                string f = FindFile(path, false);
                if (f != null) result = new TextAsset(File.ReadAllBytes(f));
            }
            else if (!wantsPrefab)
                result = Placeholder(systemTypeInstance);
            if (result != null)
            {
                if (!(result is GameObject) && !(result is Component)) result.name = Path.GetFileName(path);
                loaded[cacheKey] = result;
            }
            return result;
        }

        // Art: a blank object of the type (null for views, components and other types).
        internal static Object Placeholder(Type type)
        {
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            Object result = (Object)Activator.CreateInstance(type, true);
            Sprite sprite = result as Sprite;
            if (sprite != null) sprite.texture = new Texture2D();
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string key = Key(path);
            return Files.Keys.Where(k => k.StartsWith(key + "/"))
                .Select(k => k.EndsWith(".prefab.json") ? k.Substring(0, k.Length - 12) : Path.ChangeExtension(k, null))
                .Distinct().Select(k => Load<T>(k)).Where(o => o != null).ToArray();
        }

        /// <summary>
        /// Completes at once and frees nothing; Unity's runs over later frames and unloads
        /// unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Empty body; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
