// Stand-in for the game engine's player (UnityEngine): the frame loop, message dispatch, object registry, assets and reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int hold;
        internal static double time;
        internal static double fixedTime;
        internal static bool inFixed;
        internal static float deltaTime;
        internal static int frameCount;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public static bool QuitRequested { get; internal set; }
        public static event Action EarlyUpdate;
        public static event Action<float> TweenUpdate;
        public static event Action SceneLoaded;

        public static void Step(float delta)
        {
            frameCount++;
            deltaTime = delta;
            time += delta;
            Input.NextFrame();
            RefreshAll();
            Broadcast("Start", false);
            // As the engine's network handler, after the new behaviours' Start.
            if (EarlyUpdate != null)
            {
                EarlyUpdate();
            }
            // Nothing limits the fixed steps in one frame, so after a long delta every pending
            // step runs, whereas the engine caps the time it catches up by Time.maximumDeltaTime.
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-6)
            {
                fixedTime += Time.fixedDeltaTime;
                inFixed = true;
                Broadcast("FixedUpdate", true);
                Physics.Simulate(Time.fixedDeltaTime);
                inFixed = false;
            }
            Broadcast("Update", true);
            RunCoroutines();
            Broadcast("LateUpdate", true);
            if (TweenUpdate != null)
            {
                TweenUpdate(delta);
            }
            AudioSource.Advance(delta);
            Camera.Render();
            Broadcast("OnGUI", true);
            DestroyQueued();
            SceneManager.LoadPending();
            // What the new scene destroyed in Awake goes before its Start, as in the engine.
            DestroyQueued();
        }

        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
        }

        public static void Reset()
        {
            hold = 0;
            List<GameObject> all = new List<GameObject>(objects);
            all.AddRange(assets);
            foreach (GameObject go in all)
            {
                go.DestroyTree();
            }
            destroyQueue.Clear();
            time = fixedTime = 0;
            deltaTime = 0f;
            frameCount = 0;
            Time.fixedDeltaTime = 0.02f;
            QuitRequested = false;
            GL.invertCulling = false;
            QualitySettings.SetQualityLevel(QualitySettings.defaultLevel);
            Input.Clear();
            Resources.Clear();
            SceneManager.Clear();
            Physics.Clear();
        }

        public static GameObject BuildAsset(Func<GameObject> build)
        {
            GameObject root = null;
            Held(() =>
            {
                root = build();
            });
            MarkAsset(root);
            RefreshAll();
            return root;
        }

        // Runs a builder with Awake/OnEnable held back until it has returned.
        internal static void Held(Action build)
        {
            hold++;
            try
            {
                build();
            }
            finally
            {
                hold--;
            }
        }

        internal static void SceneBuilt()
        {
            RefreshAll();
            if (SceneLoaded != null)
            {
                SceneLoaded();
            }
        }

        internal static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            if (!assets.Contains(go))
            {
                assets.Add(go);
            }
            foreach (Transform child in go.transform.children)
            {
                MarkAsset(child.gameObject);
            }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object and its enabled flag.
        internal static void Refresh(MonoBehaviour b)
        {
            if (hold > 0 || b.destroyed || b.gameObject.isAsset)
            {
                return;
            }
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awakened)
            {
                b.awakened = true;
                Send(b, "Awake", null);
            }
            bool run = active && b.m_Enabled && !b.destroyed;
            if (run != b.enableCalled)
            {
                b.enableCalled = run;
                Send(b, run ? "OnEnable" : "OnDisable", null);
            }
            if (!active)
            {
                b.StopAll();
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (hold == 0)
            {
                foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Refresh(b);
                }
            }
        }

        internal static void RefreshAll()
        {
            if (hold == 0)
            {
                foreach (MonoBehaviour b in Behaviours())
                {
                    Refresh(b);
                }
            }
        }

        // OnDisable and OnDestroy for a behaviour that goes away.
        internal static void Retire(MonoBehaviour b)
        {
            if (b.enableCalled)
            {
                b.enableCalled = false;
                Send(b, "OnDisable", null);
            }
            if (b.awakened)
            {
                b.awakened = false;
                Send(b, "OnDestroy", null);
            }
            b.StopAll();
            b.invokes.Clear();
        }

        internal static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                list.AddRange(go.GetComponents<MonoBehaviour>());
            }
            return list;
        }

        internal static bool Running(MonoBehaviour b)
        {
            return !b.destroyed && b.enableCalled && b.gameObject.activeInHierarchy;
        }

        // Sends a message to every running behaviour that has (or, for Start, has not yet) started.
        static void Broadcast(string message, bool started)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started == started && Running(b))
                {
                    b.started = true;
                    Send(b, message, null);
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (Coroutine c in b.coroutines.ToArray())
                {
                    if (!c.done && !b.destroyed && c.Ready)
                    {
                        c.Advance();
                    }
                }
                b.coroutines.RemoveAll(c => c.done);
                foreach (KeyValuePair<string, double> call in b.invokes.ToArray())
                {
                    if (call.Value <= time + 1e-6 && !b.destroyed && b.invokes.Remove(call))
                    {
                        Send(b, call.Key, null);
                    }
                }
            }
        }

        // A message is found by name on the class and its bases, private ones too.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract)
                    {
                        found = m;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        // An IEnumerator result runs as a coroutine; an exception is logged, as in the engine.
        internal static void Send(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            try
            {
                object r = m == null ? null : m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { arg } : null);
                if (r is IEnumerator)
                {
                    b.StartCoroutine((IEnumerator)r);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                Send(b, name, arg);
            }
        }
    }
}
