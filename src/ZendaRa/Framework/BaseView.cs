using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// The view of a context. InitOnce runs once, when the view is first made; OnEnter shows it
    /// and OnExit hides it; OnPause and OnResume run while another view is on top.
    /// </summary>
    public class BaseView : MonoBehaviour
    {
        public virtual void InitOnce()
        {
        }

        public virtual void OnEnter(BaseContext context)
        {
            gameObject.SetActive(true);
        }

        public virtual void OnExit(BaseContext context)
        {
            gameObject.SetActive(false);
        }

        public virtual void OnPause(BaseContext context)
        {
        }

        public virtual void OnResume(BaseContext context)
        {
        }
    }
}
