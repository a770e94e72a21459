// Stand-in for the Unity engine's UnityEngine.SceneManagement. A scene is built by the code the
// start registers for its name (scene files are engine data); loading one at the end of the frame
// destroys the old scene's objects but those kept by DontDestroyOnLoad. A scene nothing registers
// loads empty.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string pending;
        private static string active = string.Empty;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            string sceneName = pending;
            pending = null;
            foreach (GameObject root in Engine.roots.ToArray())
            {
                if (!root.keepOnLoad)
                {
                    Engine.DestroyNow(root);
                }
            }
            active = sceneName;
            if (builders.TryGetValue(sceneName, out Action build))
            {
                build();
            }
        }

        internal static void Reset()
        {
            pending = null;
            active = string.Empty;
        }
    }
}
