using UnityEngine;
using UnityEngine.UI;
using ZendaRa.StrategyGameKit;

namespace ZendaRa
{
    /// <summary>
    /// Asks before a merge that may fail: the result and its success rate. Confirm pays the recipe
    /// price and lets the rate decide the merge; cancel closes the dialog.
    /// </summary>
    public class CompoundProbabilityView : BaseView
    {
        public Image result;
        public Text rate;
        public Button confirm;
        public Button cancel;
        private CompoundProbabilityContext context;

        public override void InitOnce()
        {
            confirm.onClick.AddListener(Confirm);
            cancel.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.UI_Click);
                ContextManager.Instance.Pop();
            });
        }

        public override void OnEnter(BaseContext context)
        {
            base.OnEnter(context);
            this.context = (CompoundProbabilityContext)context;
            result.sprite = Resources.Load<Sprite>("Texture/HeadIcon/" + this.context.ModelId);
            rate.text = LTLocalization.GetText("99") + " " + this.context.Rate * 100f + "%";
        }

        /// <summary>
        /// The price is taken here, with the gold panel's count-down, so the merge itself is
        /// started with no gold left to take.
        /// </summary>
        private void Confirm()
        {
            AudioManager.Instance.PlayTone(ToneType.UI_Click);
            Profile profile = StrategyGameData.Instance.profile;
            int price = CompoundView.Instance.GetGoldNeedByCompoundMaterial();
            CompoundView.Instance.goldPanel.Play(profile.Gold, profile.Gold - price);
            profile.Gold -= price;
            bool success = Random.value < context.Rate;
            ContextManager.Instance.Pop();
            CompoundView.Instance.StartCompound(success, 0);
        }
    }
}
