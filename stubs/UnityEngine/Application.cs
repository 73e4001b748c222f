// Stand-in for the game engine's application services (UnityEngine): Application, Time, Debug, QualitySettings.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Always "1.0" in this stub, unlike the engine, which gives the version set for the
        /// project.
        /// </summary>
        public static string version { get { return "1.0"; } }

        public static void OpenURL(string url)
        {
            // Only prints the URL in this stub; the engine opens it.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            PlayerLoop.QuitRequested = true;
        }

        public static void LoadLevel(string name)
        {
            SceneManager.LoadScene(name);
        }
    }

    // The loop's own clock, so that a test's fixed steps give the same times on every run.
    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime { get { return PlayerLoop.inFixed ? fixedDeltaTime : PlayerLoop.deltaTime; } }
        public static float time { get { return (float)(PlayerLoop.inFixed ? PlayerLoop.fixedTime : PlayerLoop.time); } }
        public static float realtimeSinceStartup { get { return (float)PlayerLoop.time; } }
        public static int frameCount { get { return PlayerLoop.frameCount; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class QualitySettings
    {
        internal const int defaultLevel = 3;
        static int level = defaultLevel;

        public static string[] names { get { return new string[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
