// Stand-in for the Unity engine's MonoBehaviour and coroutines: the life-cycle messages (Awake,
// OnEnable, Start, Update, OnDisable, OnDestroy) are found by name, as Unity does, and
// coroutines run in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool onEnableCalled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A destroyed or inactive owner gives a coroutine that ends at once without running.
            // Unity instead logs an error and starts no coroutine.
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>Starts the method of that name (of any visibility) as a coroutine.</summary>
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            object[] args = value == null ? new object[0] : new[] { value };
            return StartCoroutine((IEnumerator)method.Invoke(this, args));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines)
            {
                if (c.owner == this)
                {
                    c.done = true;
                }
            }
        }

        internal void Send(string message)
        {
            MethodInfo method = Messages.Find(GetType(), message, 0);
            if (method != null)
            {
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    Engine.Report(e.InnerException);
                }
            }
        }
    }

    /// <summary>Finds a method by name on a type or its bases, most derived first.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (!cache.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == parameterCount)
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                cache[key] = found;
            }
            return found;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A running coroutine. It resumes after the Update calls of a later frame: the next one after
    /// `yield return null`, the first one far enough in simulated time after a WaitForSeconds. It
    /// stops when its owner is destroyed or deactivated.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private int resumeFrame;
        private double resumeTime;
        private Coroutine waitingFor;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready => !done && Time.frameCount >= resumeFrame && Time.now + 1e-9 >= resumeTime && (waitingFor == null || waitingFor.done);

        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    done = true;
                    Engine.Report(e);
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                    }
                    continue;
                }
                object current = top.Current;
                waitingFor = null;
                resumeTime = 0;
                resumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds wait)
                {
                    resumeTime = Time.now + wait.seconds;
                }
                else if (current is Coroutine other)
                {
                    waitingFor = other;
                }
                else if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                return;
            }
        }
    }
}
