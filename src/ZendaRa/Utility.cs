using UnityEngine;

namespace ZendaRa
{
    public static class Utility
    {
        /// <summary>
        /// The screen's width over its height.
        /// </summary>
        public static float DeviceAspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// Puts the object and all its children on the layer.
        /// </summary>
        public static void SetLayerId(Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            for (int i = 0; i < transform.childCount; i++)
            {
                SetLayerId(transform.GetChild(i), layer);
            }
        }
    }
}
