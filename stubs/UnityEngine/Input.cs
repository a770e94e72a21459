// Stand-in for the Unity engine's input and cameras. The player stand-in sets the mouse and keys
// before each frame. A camera maps world to screen as the identity: world units are screen pixels.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly bool[] held = new bool[3];
        internal static readonly bool[] up = new bool[3];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>A mouse, not a touch screen, drives the player: no touches.</summary>
        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Presses and releases last only the frame they happen in.</summary>
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                up[i] = false;
            }
            keysDown.Clear();
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllLiveObjects())
                {
                    if (go.activeInHierarchy && go.CompareTag("MainCamera"))
                    {
                        Camera camera = go.GetComponent<Camera>();
                        if (camera != null && camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 position) => position;

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}
