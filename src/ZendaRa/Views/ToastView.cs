using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZendaRa
{
    /// <summary>
    /// A short message that plays its style's animation, then closes itself after a moment.
    /// </summary>
    public class ToastView : BaseView
    {
        public Text message;
        public Animator animator;
        public float showTime = 1.5f;

        public override void OnEnter(BaseContext context)
        {
            base.OnEnter(context);
            ToastContext toast = (ToastContext)context;
            message.text = toast.Text;
            animator.Play(toast.Style.ToString());
            StartCoroutine(Close());
        }

        private IEnumerator Close()
        {
            yield return new WaitForSeconds(showTime);
            ContextManager.Instance.Pop();
        }
    }
}
