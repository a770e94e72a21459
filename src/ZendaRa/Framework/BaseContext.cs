namespace ZendaRa
{
    /// <summary>
    /// What is pushed on the context stack: one screen of the UI, with the Resources path of its
    /// view's prefab.
    /// </summary>
    public class BaseContext
    {
        public string ViewPath { get; private set; }

        public BaseContext(string viewPath)
        {
            ViewPath = viewPath;
        }
    }
}
