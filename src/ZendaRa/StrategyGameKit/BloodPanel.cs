using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// The health bar over a unit: the bar's width is the part of the blood that is left.
    /// </summary>
    public class BloodPanel : MonoBehaviour
    {
        public Transform bar;

        public void ChangeBlood(float blood, float maxBlood)
        {
            bar.localScale = new Vector3(Mathf.Clamp01(blood / maxBlood), bar.localScale.y, bar.localScale.z);
        }
    }
}
