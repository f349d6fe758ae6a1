// Stand-in for Unity's AssetBundle, AssetBundleManifest and Hash128, in a plain format of the stand-in's own.
//
// A bundle file is UTF-8 text: its assets one after another, each a line "== NAME" and then the asset's text
// up to the next "== " line. NAME is the asset's path as Unity lists it, lower case with its extension,
// e.g. "== assets/resources_bundle/ui/noticeui.prefab". A ".prefab" asset is a view in the JSON of
// DESIGN.md and loads as a GameObject; a text asset loads as TextAsset; art (texture, sound...) loads as
// a blank placeholder named after its path, as from Resources.
// The manifest bundle (the file named after the platform folder, e.g. "Android/Android") holds one asset
// "== AssetBundleManifest": a line "BUNDLE HASH" for each bundle of the folder, HASH its version in hex.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Hash128
    {
        readonly string hex;

        internal Hash128(string hex) { this.hex = hex.ToLowerInvariant(); }

        public override string ToString() { return hex ?? new string('0', 32); }
    }

    public class AssetBundleManifest : Object
    {
        readonly List<KeyValuePair<string, Hash128>> bundles = new List<KeyValuePair<string, Hash128>>();

        internal AssetBundleManifest(string text)
        {
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0) bundles.Add(new KeyValuePair<string, Hash128>(parts[0], new Hash128(parts.Length > 1 ? parts[1] : "")));
            }
        }

        public string[] GetAllAssetBundles() { return bundles.Select(b => b.Key).ToArray(); }

        public Hash128 GetAssetBundleHash(string assetBundleName) { return bundles.FirstOrDefault(b => b.Key == assetBundleName).Value; }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> assets = new Dictionary<string, string>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal AssetBundle(string text)
        {
            foreach (string part in ("\n" + text.Replace("\r\n", "\n")).Split(new[] { "\n== " }, StringSplitOptions.None).Skip(1))
            {
                int end = part.IndexOf('\n');
                assets[(end < 0 ? part : part.Substring(0, end)).Trim()] = end < 0 ? "" : part.Substring(end + 1);
            }
        }

        public string[] GetAllAssetNames() { return assets.Keys.ToArray(); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name, Type type)
        {
            string text;
            if (!assets.TryGetValue(name, out text)) return null;
            Object asset;
            if (!loaded.TryGetValue(name, out asset))
            {
                if (name == "AssetBundleManifest") asset = new AssetBundleManifest(text);
                else if (name.EndsWith(".prefab")) asset = PrefabLoader.Parse(text);
                else if (type == typeof(TextAsset) || type == typeof(Object)) asset = new TextAsset(text);
                else asset = Resources.Placeholder(type);
                if (asset == null) return null;
                if (!(asset is GameObject)) asset.name = Path.GetFileNameWithoutExtension(name);
                loaded[name] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
            if (unloadAllLoadedObjects)
                foreach (Object asset in loaded.Values) Destroy(asset);
            loaded.Clear();
        }
    }
}
