// The host's player loop and the player's typed commands: loads scene 0, runs frames in real time
// and executes the commands read from standard input between frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Registers the host, loads scene 0, then interleaves typed commands with frames until a quit
    /// is requested or input ends.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Register must come first, because it registers the scene builders, scene 0 among
            // them.
            Host.Register();
            SceneManager.LoadScene(0);

            // The reader thread only adds lines; all commands and frames run on the main thread.
            // CompleteAdding at end of input is what lets the loop see IsCompleted.
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            // A background thread does not keep the process alive, so returning from Main ends it
            // even while ReadLine is blocked.
            reader.IsBackground = true;
            reader.Start();

            // Real-time pacing is for interactive runs. Without it, MillisecondsToNextFrame
            // returns 0 and frames run as fast as the loop spins.
            Commands.RealTime = true;
            while (!PlayerLoop.QuitRequested)
            {
                // Lines that arrive together run between the same two frames.
                string line;
                // TryTake returns at once when a line is queued, and otherwise waits at most until
                // the next frame is due. Before the first Frame the clock is null and the wait is
                // 0, so the first frame starts as soon as no line is waiting.
                if (lines.TryTake(out line, Commands.MillisecondsToNextFrame()))
                {
                    Commands.Run(line);
                }
                else if (lines.IsCompleted)
                {
                    // IsCompleted becomes true only once adding is complete and the queue is
                    // empty, so every line read is run before the loop stops.
                    break;
                }
                else
                {
                    // Reached when the wait ran out with no line.
                    Commands.Frame();
                }
            }
            // The exit code is 0 whatever the commands returned.
            return 0;
        }
    }

    // The typed commands, one a line. Run executes one; wait and swipe run frames themselves.
    public static class Commands
    {
        /// <summary>
        /// About 16.7 ms. Every step advances the game by this amount, however long the step took
        /// in real time.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        // When set, frames are paced to the wall clock (60 a second); tests leave it off.
        public static bool RealTime;

        /// <summary>
        /// Started by the first real-time Frame. frames counts the frames begun since then, so
        /// frame n is due at n times FrameTime.
        /// </summary>
        private static Stopwatch clock;
        private static long frames;

        /// <summary>
        /// For example, with frames at 120 and 1.99 s elapsed, due is 2.0 minus 1.99, which is 0.01
        /// s, so 10 ms. A late frame gives 0 rather than a negative timeout.
        /// </summary>
        public static int MillisecondsToNextFrame()
        {
            if (!RealTime || clock == null)
            {
                return 0;
            }
            double due = frames * (double)FrameTime - clock.Elapsed.TotalSeconds;
            return due > 0 ? (int)(due * 1000) : 0;
        }

        public static void Frame()
        {
            if (RealTime)
            {
                // The clock starts with the first frame, not at program start, so time spent
                // before it is not owed.
                if (clock == null)
                {
                    clock = Stopwatch.StartNew();
                }
                double due = frames * (double)FrameTime;
                double now = clock.Elapsed.TotalSeconds;
                // When ahead of schedule, sleep through the gap. When up to half a second behind,
                // run without sleeping so the following frames catch up.
                if (due > now)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(due - now));
                }
                else if (now - due > 0.5)
                {
                    // When more than 0.5 s behind, frames jumps to the current position so no
                    // burst of catch-up frames runs. At now 3.0 s, frames becomes 180, and the
                    // increment makes the next frame due at 181/60.
                    frames = (long)(now / FrameTime);
                }
                frames++;
            }
            // As in the engine's player, an exception is logged and the game goes on.
            try
            {
                PlayerLoop.Step(FrameTime);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// count rounds seconds to whole frames: 2 s gives 120, 1.5 s gives 90, 0.5 s gives 30, and
        /// 0.01 s still gives 1. A negative count runs none, and the loop stops early once a quit
        /// is requested.
        /// </summary>
        public static void Frames(float seconds)
        {
            int count = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < count && !PlayerLoop.QuitRequested; i++)
            {
                Frame();
            }
        }

        // Executes one command line; returns false when it could not be done.
        public static bool Run(string line)
        {
            // Any run of spaces or tabs separates words. Blank lines and lines whose first word
            // starts with # count as comments and succeed.
            string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            // Only the command word is lower-cased; names and text keep their case.
            string command = words[0].ToLowerInvariant();
            // Missing arguments raise IndexOutOfRangeException and bad numbers raise
            // FormatException. Both land in the catch, so the command reports failure instead of
            // stopping the loop.
            try
            {
                switch (command)
                {
                    case "wait":
                        Frames(Number(words, 1));
                        return true;
                    case "click":
                        return Click(Rest(words, 1));
                    case "type":
                        // The field name is one word, and the rest of the line is the text, which
                        // may be empty.
                        return Type(words[1], Rest(words, 2));
                    case "set":
                        return Set(words[1], Number(words, 2));
                    case "press":
                    case "release":
                    case "drag":
                        return Pointer(command, words);
                    case "swipe":
                        Swipe(new Vector3(Number(words, 1), Number(words, 2), 0f), new Vector3(Number(words, 3), Number(words, 4), 0f));
                        return true;
                    case "tilt":
                        // Only x comes from the command; y stays 0 and z is -1.
                        Input.SetAcceleration(new Vector3(Number(words, 1), 0f, -1f));
                        return true;
                    case "show":
                        Show();
                        return true;
                    case "quit":
                        Application.Quit();
                        return true;
                }
                return Fail("unknown command: " + line);
            }
            catch (Exception e)
            {
                return Fail("cannot do '" + line + "': " + e);
            }
        }

        static void Say(string text)
        {
            // Every message starts with "> ", except the exceptions that Frame writes bare.
            Console.WriteLine("> " + text);
        }

        static float Number(string[] words, int index)
        {
            // Uses the invariant culture, so "1.5" parses the same under any locale.
            return float.Parse(words[index], CultureInfo.InvariantCulture);
        }

        static string Rest(string[] words, int from)
        {
            // Words are joined with single spaces, so "click More   Games" looks for "More Games".
            // Max keeps a from past the end from giving a negative count.
            return string.Join(" ", words, from, Math.Max(0, words.Length - from));
        }

        // The name of an object, or the text it shows on a child Text.
        static bool Named(Component c, string name)
        {
            // For example, the button built as MoreGames with the caption More Games matches
            // either name.
            if (c.name == name)
            {
                return true;
            }
            // GetComponentInChildren also checks c's own object before its children.
            Text text = c.GetComponentInChildren<Text>();
            return text != null && text.text == name;
        }

        // Active objects with component T that match the name; those named so come first.
        public static List<T> Find<T>(string name) where T : Component
        {
            List<T> found = new List<T>();
            foreach (T c in Object.FindObjectsOfType<T>())
            {
                if (c.gameObject.activeInHierarchy && Named(c, name))
                {
                    // Exact name matches go to the front and caption matches keep their order at
                    // the back. So "click Play" prefers an object named Play over another button
                    // whose caption reads Play.
                    found.Insert(c.name == name ? 0 : found.Count, c);
                }
            }
            return found;
        }

        /// <summary>
        /// Unlike Find, this matches object names only, never captions, and returns the first
        /// active match in FindObjectsOfType order.
        /// </summary>
        public static GameObject FindObject(string name)
        {
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
            {
                if (t.name == name && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static bool Click(string name)
        {
            foreach (Button button in Find<Button>(name))
            {
                // Disabled or non-interactable buttons are skipped so that the next match can be
                // clicked. The message names the object clicked, which may differ from the caption
                // that was typed.
                if (button.enabled && button.interactable)
                {
                    Say("click " + button.name);
                    button.onClick.Invoke();
                    return true;
                }
            }
            return Fail("no active button " + name);
        }

        static bool Fail(string text)
        {
            Say(text);
            return false;
        }

        static bool Type(string name, string text)
        {
            foreach (InputField field in Find<InputField>(name))
            {
                // Only the first match receives the text.
                field.text = text;
                return true;
            }
            return Fail("no active input field " + name);
        }

        static bool Set(string name, float value)
        {
            // Sliders are tried before dropdowns, so a slider wins when both share a name. "set
            // Transmission 3" moves the driving scenes' gear slider to D.
            foreach (Slider slider in Find<Slider>(name))
            {
                slider.value = value;
                return true;
            }
            foreach (Dropdown dropdown in Find<Dropdown>(name))
            {
                // The cast truncates, so 2.7 selects option 2.
                dropdown.value = (int)value;
                return true;
            }
            return Fail("no active slider or dropdown " + name);
        }

        // press NAME [X Y], release NAME [X Y], drag NAME X Y; positions are screen pixels and
        // default to the object's position.
        static bool Pointer(string command, string[] words)
        {
            // FindObject matches names only, so the pointer commands cannot target an object by
            // its caption.
            GameObject target = FindObject(words[1]);
            if (target == null)
            {
                return Fail("no active object " + words[1]);
            }
            // X and Y are used only when both are given; with just one, the object's own position
            // is used. The Vector3 is cut down to x and y.
            Vector2 position = words.Length >= 4 ? new Vector2(Number(words, 2), Number(words, 3)) : (Vector2)target.transform.position;
            if (command == "press")
            {
                EventSystem.Press(target, position);
            }
            else if (command == "drag")
            {
                EventSystem.Drag(target, position);
            }
            else
            {
                EventSystem.Release(target, position);
            }
            return true;
        }

        // A mouse drag across the screen over six frames, let go on the last move.
        static void Swipe(Vector3 from, Vector3 to)
        {
            // Seven samples, i from 0 to 6, each followed by one frame, at fractions 0, 1/6 up to
            // 1 of the way. The button is held for the first six and released at to.
            const int steps = 6;
            for (int i = 0; i <= steps; i++)
            {
                Input.SetMouse(Vector3.Lerp(from, to, i / (float)steps), i < steps);
                Frame();
            }
        }

        static void Show()
        {
            // Prints the scene index first, then texts, buttons, sliders, dropdowns and inputs,
            // each group in FindObjectsOfType order.
            Say("scene " + SceneManager.GetActiveScene().buildIndex);
            foreach (Text text in Object.FindObjectsOfType<Text>())
            {
                // Captions are left out here because the button loop prints them beside their
                // buttons.
                if (text.enabled && !IsCaption(text))
                {
                    Say("text " + Path(text.transform) + ": " + text.text);
                }
            }
            foreach (Button button in Object.FindObjectsOfType<Button>())
            {
                Text caption = button.GetComponentInChildren<Text>();
                // A button counts as disabled when either flag is off, which is the same test
                // Click uses to skip it.
                string state = button.enabled && button.interactable ? "" : " (disabled)";
                Say("button " + button.name + (caption != null ? " [" + caption.text + "]" : "") + state);
            }
            foreach (Slider slider in Object.FindObjectsOfType<Slider>())
            {
                Say("slider " + slider.name + " = " + slider.value);
            }
            foreach (Dropdown dropdown in Object.FindObjectsOfType<Dropdown>())
            {
                Say("dropdown " + dropdown.name + " = " + dropdown.value);
            }
            foreach (InputField field in Object.FindObjectsOfType<InputField>())
            {
                Say("input " + field.name + " = " + field.text);
            }
        }

        static bool IsCaption(Text text)
        {
            // Only a direct child of a Button counts, which is the layout Btn creates; this also
            // covers the Lock label on the locked level button.
            Transform parent = text.transform.parent;
            return parent != null && parent.GetComponent<Button>() != null;
        }

        // The object's path below the canvas, e.g. RoomPanel/HostCard/Details/Name.
        static string Path(Transform t)
        {
            // The recursion stops below the first Canvas or at a root, so an object outside any
            // canvas gets its full path from the root.
            Transform parent = t.parent;
            if (parent == null || parent.GetComponent<Canvas>() != null)
            {
                return t.name;
            }
            return Path(parent) + "/" + t.name;
        }
    }
}
