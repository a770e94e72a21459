// Stand-in for the Unity engine's UnityEngine.Events: UnityAction and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        /// <summary>Each listener in the order it was added; one that throws does not stop the rest.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                try
                {
                    call();
                }
                catch (System.Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }
}
