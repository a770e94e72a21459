/*
 * Each Show adds a child Text under this object, and a coroutine destroys that child after
 * showTime seconds; DestroyAll removes every child at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZendaRa
{
    /// <summary>
    /// Floats a change of gold for a moment; DestroyAll takes away what is still shown.
    /// </summary>
    public class GoldTip : MonoBehaviour
    {
        public float showTime = 1f;

        public void Show(int change)
        {
            GameObject tip = new GameObject("Change", typeof(Text));
            tip.transform.SetParent(transform, false);
            // A change of 10 reads "+10"; -20 reads "-20", its minus from int formatting; 0 reads
            // "0".
            tip.GetComponent<Text>().text = (change > 0 ? "+" : string.Empty) + change;
            StartCoroutine(Fade(tip));
        }

        private IEnumerator Fade(GameObject tip)
        {
            yield return new WaitForSeconds(showTime);
            Destroy(tip);
        }

        public void DestroyAll()
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed during this
            // loop.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
