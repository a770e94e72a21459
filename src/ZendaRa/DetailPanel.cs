using UnityEngine;
using UnityEngine.UI;
using ZendaRa.StrategyGameKit;

namespace ZendaRa
{
    /// <summary>
    /// The lab's panel with the details of the pressed monster: its icon and quality frame, its
    /// model and its stats.
    /// </summary>
    public class DetailPanel : MonoBehaviour
    {
        public Image icon;
        public Image qualityBox;
        public Text model;
        public Text blood;
        public Text attack;
        public Text defence;
        public Text speed;

        /// <summary>
        /// An owned monster, by its id.
        /// </summary>
        public void Show(string id)
        {
            Show(StrategyGameData.Instance.characterDataConfig.characterDataDictionary[id]);
        }

        /// <summary>
        /// A model, as the shop sells it.
        /// </summary>
        public void ShowByModelId(string modelId)
        {
            Show(StrategyGameData.Instance.characterDataConfig.characterDataModelDictionary[modelId]);
        }

        private void Show(CharacterData data)
        {
            icon.enabled = true;
            icon.sprite = Resources.Load<Sprite>("Texture/HeadIcon/" + data.modelId);
            qualityBox.enabled = true;
            qualityBox.sprite = MonsterCraftGameData.Instance.UISpriteArray.QualityBoxSpriteArray[data.quality];
            model.text = data.modelId;
            blood.text = data.MaxBlood.ToString();
            attack.text = data.AttackValue.ToString();
            defence.text = data.DefenceValue.ToString();
            speed.text = data.speed.ToString();
        }

        public void Clear()
        {
            icon.enabled = false;
            qualityBox.enabled = false;
            model.text = string.Empty;
            blood.text = string.Empty;
            attack.text = string.Empty;
            defence.text = string.Empty;
            speed.text = string.Empty;
        }
    }
}
