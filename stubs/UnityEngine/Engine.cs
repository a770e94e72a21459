// Stand-in for the Unity engine's runtime: the objects of the loaded scene, the life cycle of
// behaviours, the frame (Start, input, Update, coroutines, then end-of-frame destruction and
// scene loading) and the console where uncaught exceptions are reported.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Runs at the start of each frame, before any Update: the player's input.</summary>
        internal static Action beforeUpdate;

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            foreach (GameObject root in roots.ToArray())
            {
                foreach (GameObject go in Walk(root))
                {
                    yield return go;
                }
            }
        }

        private static IEnumerable<GameObject> Walk(GameObject go)
        {
            if (go.destroyed)
            {
                yield break;
            }
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject below in Walk(child.gameObject))
                {
                    yield return below;
                }
            }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine("exception: " + e);
        }

        /// <summary>
        /// Brings the behaviours of an object and its children in line with their active state:
        /// Awake once the object is first active, OnEnable and OnDisable as it changes.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (go.isAsset || go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    RefreshBehaviour(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (!(b is MonoBehaviour m) || m.destroyed || m.gameObject.isAsset)
            {
                return;
            }
            if (m.gameObject.activeInHierarchy && !m.awakened)
            {
                m.awakened = true;
                m.Send("Awake");
            }
            bool live = !m.destroyed && m.enabled_ && m.gameObject.activeInHierarchy;
            if (live && !m.onEnableCalled)
            {
                m.onEnableCalled = true;
                m.Send("OnEnable");
            }
            else if (!live && m.onEnableCalled)
            {
                m.onEnableCalled = false;
                m.Send("OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        /// <summary>OnDisable and OnDestroy run, then the object leaves the scene for good.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            // A Transform passed here takes its whole GameObject with it. Unity refuses to destroy
            // a Transform component, logs an error and leaves the object in place.
            if (obj is Transform t)
            {
                obj = t.gameObject;
            }
            if (obj is GameObject go)
            {
                var all = Walk(go).ToList();
                foreach (GameObject each in all)
                {
                    foreach (Component c in each.components.ToArray())
                    {
                        Disable(c);
                    }
                }
                foreach (GameObject each in all)
                {
                    foreach (Component c in each.components.ToArray())
                    {
                        Finish(c);
                    }
                    each.destroyed = true;
                }
                if (go.transform.parent_ != null)
                {
                    go.transform.parent_.children.Remove(go.transform);
                }
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                Disable(c);
                Finish(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Disable(Component c)
        {
            if (c is MonoBehaviour m && m.onEnableCalled)
            {
                m.onEnableCalled = false;
                m.Send("OnDisable");
            }
        }

        private static void Finish(Component c)
        {
            if (c is MonoBehaviour m && m.awakened && !m.destroyed)
            {
                m.Send("OnDestroy");
            }
            c.destroyed = true;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var found = new List<MonoBehaviour>();
            foreach (GameObject go in AllLiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour m && m.onEnableCalled && !m.destroyed)
                    {
                        found.Add(m);
                    }
                }
            }
            return found;
        }

        /// <summary>One frame of deltaTime seconds.</summary>
        internal static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;

            for (int pass = 0; pass < 10; pass++)
            {
                var toStart = LiveBehaviours().Where(m => !m.started).ToList();
                if (toStart.Count == 0)
                {
                    break;
                }
                foreach (MonoBehaviour m in toStart)
                {
                    if (m.onEnableCalled && !m.destroyed && !m.started)
                    {
                        m.started = true;
                        m.Send("Start");
                    }
                }
            }

            try
            {
                beforeUpdate?.Invoke();
            }
            catch (Exception e)
            {
                Report(e);
            }

            foreach (MonoBehaviour m in LiveBehaviours())
            {
                if (m.started && m.onEnableCalled && !m.destroyed)
                {
                    m.Send("Update");
                }
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready)
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);

            EndOfFrame();
        }

        private static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object next = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(next);
            }
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Everything goes, as when the player starts again.</summary>
        internal static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                DestroyNow(root);
            }
            roots.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            errors.Clear();
            Time.now = 0;
            Time.frameCount = 0;
        }
    }
}
