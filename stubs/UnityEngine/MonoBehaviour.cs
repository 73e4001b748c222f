// Stand-in for the game engine's scripting base (UnityEngine): MonoBehaviour, coroutines, yield instructions, Invoke.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's scripting base: coroutines step a stack of enumerators, nesting any
    /// yielded IEnumerator, while Invoke here only records a method name and its due time.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool enableCalled;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<KeyValuePair<string, double>> invokes = new List<KeyValuePair<string, double>>();

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, double>(methodName, PlayerLoop.time + time));
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName);
            return StartCoroutine(m == null ? null : (IEnumerator)m.Invoke(this, null));
        }

        // The routine runs at once up to its first yield, as in the engine.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null || destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started on '" + name + "'");
                return null;
            }
            Coroutine c = new Coroutine();
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal void StopAll()
        {
            foreach (Coroutine c in coroutines)
            {
                c.done = true;
            }
            coroutines.Clear();
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        int frame;
        double until;

        internal bool Ready
        {
            get
            {
                if (waitFor is Coroutine)
                {
                    return ((Coroutine)waitFor).done;
                }
                // Any other yield, WaitForEndOfFrame included, waits for a later frame, unlike the
                // engine, where WaitForEndOfFrame resumes at the end of the same frame.
                return waitFor is WaitForSeconds ? PlayerLoop.time >= until - 1e-6 : Time.frameCount > frame;
            }
        }

        // Runs up to the next yield; a yielded IEnumerator runs nested in its parent's place.
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                }
                else if (top.Current is IEnumerator)
                {
                    stack.Push((IEnumerator)top.Current);
                }
                else
                {
                    waitFor = top.Current;
                    frame = Time.frameCount;
                    until = PlayerLoop.time + (waitFor is WaitForSeconds ? ((WaitForSeconds)waitFor).seconds : 0f);
                    return;
                }
            }
        }
    }
}
