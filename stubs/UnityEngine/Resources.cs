// Stand-in for the game engine's asset folders (UnityEngine): Resources, filled by the host with registered assets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Serves assets the host registered, searched in registration order; LoadAll matches only
    /// paths under a folder, so a file path gives an empty array, unlike the engine, which returns
    /// that asset.
    /// </summary>
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> registered = new List<KeyValuePair<string, Object>>();

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        internal static void Clear()
        {
            registered.Clear();
        }

        // A GameObject registered here becomes an asset (see PlayerLoop.BuildAsset).
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject)
            {
                PlayerLoop.MarkAsset((GameObject)asset);
            }
            registered.Add(new KeyValuePair<string, Object>(path, asset));
        }

        public static T Load<T>(string path) where T : Object
        {
            T[] found = Find<T>(path, true);
            return found.Length > 0 ? found[0] : null;
        }

        // "" means every asset; the order is the order of registration.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Find<T>(path, false);
        }

        static T[] Find<T>(string path, bool exact)
        {
            List<T> found = new List<T>();
            foreach (KeyValuePair<string, Object> pair in registered)
            {
                bool match = exact ? pair.Key == path : path.Length == 0 || pair.Key.StartsWith(path.TrimEnd('/') + "/", StringComparison.Ordinal);
                if (match && pair.Value is T)
                {
                    found.Add((T)(object)pair.Value);
                }
                else if (match && pair.Value is GameObject && ((GameObject)pair.Value).GetComponent<T>() != null)
                {
                    found.Add(((GameObject)pair.Value).GetComponent<T>());
                }
            }
            return found.ToArray();
        }
    }
}
