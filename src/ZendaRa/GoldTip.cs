using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZendaRa
{
    /// <summary>Floats a change of gold for a moment; DestroyAll takes away what is still shown.</summary>
    public class GoldTip : MonoBehaviour
    {
        public float showTime = 1f;
        private readonly List<GameObject> shown = new List<GameObject>();

        public void Show(int change)
        {
            var tip = new GameObject("Change", typeof(Text));
            tip.transform.SetParent(transform, false);
            tip.GetComponent<Text>().text = (change > 0 ? "+" : string.Empty) + change;
            shown.Add(tip);
            StartCoroutine(Fade(tip));
        }

        private IEnumerator Fade(GameObject tip)
        {
            yield return new WaitForSeconds(showTime);
            shown.Remove(tip);
            Destroy(tip);
        }

        public void DestroyAll()
        {
            foreach (GameObject tip in shown)
            {
                Destroy(tip);
            }
            shown.Clear();
        }
    }
}
