using UnityEngine.UI;

namespace ZendaRa
{
    /// <summary>
    /// A view over the others that its close button pops; the coin shop and the settings are such views.
    /// </summary>
    public class PopupView : BaseView
    {
        public Button close;

        public override void InitOnce()
        {
            close.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                ContextManager.Instance.Pop();
            });
        }
    }
}
