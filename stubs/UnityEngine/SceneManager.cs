// Stand-in for the game engine's scene loading (UnityEngine.SceneManagement): scenes registered by the host, loaded at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes exist only as host-registered builders run at the end of a frame; LoadScene by name
    /// matches only the registered name, not a scene path as the engine also accepts, and before
    /// any load the active scene has build index -1.
    /// </summary>
    public struct Scene
    {
        internal Scene(int buildIndex, string name)
        {
            this.buildIndex = buildIndex;
            this.name = name;
        }

        public int buildIndex { get; private set; }
        public string name { get; private set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static Scene active = new Scene(-1, "");
        static int pending = -1;

        public static void Register(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        internal static void Clear()
        {
            scenes.Clear();
            active = new Scene(-1, "");
            pending = -1;
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (!scenes.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pending = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            foreach (KeyValuePair<int, KeyValuePair<string, Action>> scene in scenes)
            {
                if (scene.Value.Key == sceneName)
                {
                    LoadScene(scene.Key);
                    return;
                }
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
        }

        // End of frame: objects not kept are destroyed, the builder runs, then the new scene wakes up.
        internal static void LoadPending()
        {
            if (pending < 0)
            {
                return;
            }
            int index = pending;
            pending = -1;
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (!go.destroyed && !go.keep && ReferenceEquals(go.transform.parent, null))
                {
                    go.DestroyTree();
                }
            }
            active = new Scene(index, scenes[index].Key);
            PlayerLoop.Held(scenes[index].Value);
            PlayerLoop.SceneBuilt();
        }
    }
}
