using UnityEngine.UI;

namespace ZendaRa
{
    /// <summary>
    /// A message with a confirm button, and a cancel button in the two-button layout. The buttons
    /// call back whoever pushed the dialog, which closes it.
    /// </summary>
    public class UiCommonView : BaseView
    {
        public Text message;
        public Button confirm;
        public Button cancel;
        private UiCommonViewContext context;

        public override void InitOnce()
        {
            confirm.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                context.Confirm();
            });
            cancel.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                context.Cancel();
            });
        }

        public override void OnEnter(BaseContext context)
        {
            base.OnEnter(context);
            this.context = (UiCommonViewContext)context;
            message.text = LTLocalization.GetText(this.context.TextId);
            cancel.gameObject.SetActive(this.context.LayoutType == UiLayoutType.normal_twoBtn);
        }
    }
}
