// Stand-in for the Unity engine's UnityEngine.EventSystems: the current EventSystem with its
// selected object, pointer event data and the handler interfaces. The player stand-in sends the
// pointer events; a handler is looked for on the pressed object and then up its parents.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Unity also sends deselect and select events to the old and new objects. Here only the
        /// field changes.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        protected void OnEnable()
        {
            // The newest enabled EventSystem becomes current, and disabling it leaves none current
            // even if another is enabled. Unity instead keeps a list of the enabled ones and
            // reports the first.
            current = this;
        }

        protected void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    /// <summary>Sends an event to the first object, from the target up, that handles it.</summary>
    internal static class ExecuteEvents
    {
        internal static GameObject GetEventHandler<T>(GameObject target) where T : IEventSystemHandler
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                foreach (T handler in t.gameObject.GetComponents<T>())
                {
                    object c = handler;
                    if (!(c is Behaviour b) || b.isActiveAndEnabled)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        internal static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> send) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(target);
            if (handler != null)
            {
                Execute(handler, send);
            }
            return handler;
        }

        internal static void Execute<T>(GameObject handler, Action<T> send) where T : IEventSystemHandler
        {
            if (handler == null)
            {
                return;
            }
            foreach (T each in handler.GetComponents<T>())
            {
                if (each is Behaviour b && !b.isActiveAndEnabled)
                {
                    continue;
                }
                try
                {
                    send(each);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }
}
