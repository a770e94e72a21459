using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// The fight camera. Units may not leave the part of the world it shows.
    /// </summary>
    public class CameraMove : MonoBehaviour
    {
        public static CameraMove Instance { get; private set; }

        private Camera viewCamera;

        /// <summary>
        /// x is the left and y the right world limit of the camera's view.
        /// </summary>
        public Vector2 ScreenLimitation
        {
            get
            {
                float left = viewCamera.ScreenToWorldPoint(Vector3.zero).x;
                float right = viewCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)).x;
                return new Vector2(left, right);
            }
        }

        private void Awake()
        {
            Instance = this;
            viewCamera = GetComponent<Camera>();
        }
    }
}
