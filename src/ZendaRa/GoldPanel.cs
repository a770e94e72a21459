using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa.StrategyGameKit;

namespace ZendaRa
{
    /// <summary>
    /// Shows the player's gold. A change counts the shown number from the old amount to the new
    /// one, and its tip floats the difference ("+10", "-20") for a moment.
    /// </summary>
    public class GoldPanel : MonoBehaviour
    {
        public Text gold;
        public GoldTip tip;
        public float countTime = 0.5f;
        private int shownTo;

        public void Init()
        {
            shownTo = StrategyGameData.Instance.profile.Gold;
            gold.text = shownTo.ToString();
        }

        public void Play(int from, int to)
        {
            StopAllCoroutines();
            shownTo = to;
            if (to != from)
            {
                tip.Show(to - from);
            }
            StartCoroutine(Count(from, to));
        }

        private IEnumerator Count(int from, int to)
        {
            for (float time = 0f; time < countTime; time += Time.deltaTime)
            {
                gold.text = Mathf.RoundToInt(Mathf.Lerp(from, to, time / countTime)).ToString();
                yield return null;
            }
            gold.text = to.ToString();
        }

        /// <summary>
        /// A count cut short by the lab closing ends at its last amount.
        /// </summary>
        private void OnDisable()
        {
            gold.text = shownTo.ToString();
        }
    }
}
