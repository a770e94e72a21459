using System.Collections.Generic;

namespace ZendaRa
{
    /// <summary>
    /// The stack of open screens. The top one is entered; the one below is paused until the top
    /// one is popped, then resumed.
    /// </summary>
    public class ContextManager : Singleton<ContextManager>
    {
        private readonly Stack<BaseContext> contextStack = new Stack<BaseContext>();

        public void Init()
        {
            contextStack.Clear();
        }

        public void Push(BaseContext nextContext)
        {
            if (contextStack.Count != 0)
            {
                BaseContext current = contextStack.Peek();
                UIManager.Instance.GetSingleUI(current).OnPause(current);
            }
            contextStack.Push(nextContext);
            UIManager.Instance.GetSingleUI(nextContext).OnEnter(nextContext);
        }

        public void Pop()
        {
            if (contextStack.Count != 0)
            {
                BaseContext current = contextStack.Pop();
                UIManager.Instance.GetSingleUI(current).OnExit(current);
            }
            if (contextStack.Count != 0)
            {
                BaseContext last = contextStack.Peek();
                UIManager.Instance.GetSingleUI(last).OnResume(last);
            }
        }
    }
}
