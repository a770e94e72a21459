using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// Makes each view once, from its prefab, under the UI root, and hands the same view out on
    /// later pushes.
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        private readonly Dictionary<string, BaseView> views = new Dictionary<string, BaseView>();
        private Transform canvas;

        public void Init()
        {
            canvas = GameObject.Find("Canvas").transform;
            views.Clear();
        }

        public BaseView GetSingleUI(BaseContext context)
        {
            BaseView view;
            if (!views.TryGetValue(context.ViewPath, out view))
            {
                GameObject prefab = Resources.Load<GameObject>(context.ViewPath);
                GameObject go = Object.Instantiate(prefab, canvas);
                go.name = prefab.name;
                view = go.GetComponent<BaseView>();
                views[context.ViewPath] = view;
                view.InitOnce();
            }
            view.transform.SetAsLastSibling();
            return view;
        }
    }
}
