// Stand-in for the Unity player: the player loop (frames of 1/60 s), the mouse and keyboard, and a
// text "screen". It reads one command a line:
//   tap PATH         click the object at PATH (press and release on it)
//   press PATH       pointer down on it and hold; it becomes the selected object
//   release          pointer up where the pointer is
//   drag PATH PATH   press the first, move to the second's screen position, release there
//   key escape       the back key
//   wait SECONDS     run frames for that long
//   screen           print the active UI, the music and the scene
//   prefs            print the PlayerPrefs
// PATH is a scene path such as Canvas/CompoundView/CompoundPanel/Remix (the first object, where
// several share it). Each command runs at least one frame. Lines that are empty or start with '#' are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static class Player
    {
        public const float FrameTime = 1f / 60f;
        private const int DragSteps = 10;

        private static readonly Queue<Action> pointerEvents = new Queue<Action>();
        private static PointerEventData pointer;
        private static GameObject pressed;
        private static GameObject clickHandler;
        private static GameObject dragHandler;
        private static bool dragging;

        static Player()
        {
            Engine.beforeUpdate = () =>
            {
                while (pointerEvents.Count > 0)
                {
                    pointerEvents.Dequeue()();
                }
            };
        }

        /// <summary>The exceptions that reached the console since the player started.</summary>
        public static IReadOnlyList<Exception> Errors => Engine.errors;

        /// <summary>Registers the code that builds the scene of that name when it loads.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.builders[name] = build;

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Loads the first scene and runs its first frame.</summary>
        public static void Start(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
            SceneManager.LoadPending();
            Frame();
        }

        public static void Frame()
        {
            Engine.Frame(FrameTime);
            Input.EndFrame();
        }

        public static void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs the commands of input until it ends.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Execute(line, output);
                output.Flush();
            }
        }

        private static void Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            switch (words[0])
            {
                case "tap" when words.Length == 2:
                    if (Press(words[1], output))
                    {
                        Release();
                    }
                    break;
                case "press" when words.Length == 2:
                    Press(words[1], output);
                    break;
                case "release":
                    Release();
                    break;
                case "drag" when words.Length == 3:
                    Drag(words[1], words[2], output);
                    break;
                case "key" when words.Length == 2 && words[1] == "escape":
                    Input.keysDown.Add(KeyCode.Escape);
                    Frame();
                    break;
                case "wait" when words.Length == 2:
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return;
                case "screen":
                    Frame();
                    PrintScreen(output);
                    return;
                case "prefs":
                    Frame();
                    foreach (string pref in PlayerPrefs.Lines())
                    {
                        output.WriteLine(pref);
                    }
                    return;
                default:
                    output.WriteLine("unknown command: " + line.Trim());
                    return;
            }
            // One more frame, so that what the command started one frame later has happened.
            Frame();
        }

        private static GameObject Target(string path, TextWriter output)
        {
            GameObject target = Engine.AllLiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.transform.Path == path);
            if (target == null)
            {
                output.WriteLine("not on screen: " + path);
                return null;
            }
            return target;
        }

        private static bool Press(string path, TextWriter output)
        {
            GameObject target = Target(path, output);
            if (target == null)
            {
                Frame();
                return false;
            }
            Vector3 at = target.transform.position;
            Input.mousePosition = at;
            Input.held[0] = true;
            pointerEvents.Enqueue(() =>
            {
                pointer = new PointerEventData(EventSystem.current) { position = at };
                dragging = false;
                if (EventSystem.current != null)
                {
                    EventSystem.current.SetSelectedGameObject(target);
                }
                pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(pointer));
                clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
                dragHandler = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            });
            Frame();
            return true;
        }

        private static void Release()
        {
            Input.held[0] = false;
            Input.up[0] = true;
            pointerEvents.Enqueue(() =>
            {
                if (pointer == null)
                {
                    return;
                }
                pointer.position = Input.mousePosition;
                if (pressed != null)
                {
                    ExecuteEvents.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(pointer));
                }
                if (!dragging && clickHandler != null)
                {
                    ExecuteEvents.Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(pointer));
                }
                pointer = null;
                pressed = clickHandler = dragHandler = null;
                dragging = false;
            });
            Frame();
        }

        private static void Drag(string fromPath, string toPath, TextWriter output)
        {
            GameObject to = Target(toPath, output);
            if (to == null || !Press(fromPath, output))
            {
                return;
            }
            Vector3 from = Input.mousePosition;
            Vector3 end = to.transform.position;
            for (int step = 1; step <= DragSteps; step++)
            {
                Vector3 at = Vector3.Lerp(from, end, (float)step / DragSteps);
                Input.mousePosition = at;
                Input.held[0] = true;
                pointerEvents.Enqueue(() =>
                {
                    if (pointer == null || dragHandler == null)
                    {
                        return;
                    }
                    pointer.position = at;
                    dragging = true;
                    ExecuteEvents.Execute<IDragHandler>(dragHandler, h => h.OnDrag(pointer));
                });
                Frame();
            }
            Release();
        }

        /// <summary>
        /// One line an active object that shows something: its path, then what it holds: button,
        /// text, image (sprite, size, "off" when disabled, "clear" when transparent), a raised
        /// canvas layer, the skeleton animation, its position and scale.
        /// </summary>
        private static void PrintScreen(TextWriter output)
        {
            output.WriteLine("scene " + SceneManager.GetActiveScene().name);
            var sources = Engine.AllLiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<AudioSource>()).ToList();
            AudioSource music = sources.FirstOrDefault(s => s.enabled && s.isPlaying && s.loop);
            output.WriteLine("music " + (music != null ? music.clip.name : "none"));
            foreach (AudioSource source in sources)
            {
                foreach (AudioClip clip in source.oneShots)
                {
                    output.WriteLine("sound " + clip.name);
                }
                source.oneShots.Clear();
            }
            foreach (GameObject go in Engine.AllLiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                var parts = new List<string>();
                if (go.GetComponent<Button>() != null) parts.Add("button");
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled) parts.Add("text \"" + text.text + "\"");
                Image image = go.GetComponent<Image>();
                if (image != null)
                {
                    if (!image.enabled) parts.Add("image off");
                    else
                    {
                        string sprite = image.sprite != null ? image.sprite.path : "none";
                        Vector2 size = image.rectTransform.sizeDelta;
                        parts.Add("image " + sprite + " " + size.x + "x" + size.y + (image.color.a == 0f ? " clear" : ""));
                    }
                }
                Canvas canvas = go.GetComponent<Canvas>();
                if (canvas != null && canvas.enabled && canvas.overrideSorting && go.transform.parent != null) parts.Add("layer " + canvas.sortingLayerName);
                SkeletonGraphic skeleton = go.GetComponent<SkeletonGraphic>();
                if (skeleton != null && skeleton.AnimationState != null)
                {
                    Spine.TrackEntry entry = skeleton.AnimationState.GetCurrent(0);
                    parts.Add("spine " + (entry != null ? entry.animation.name : "none"));
                }
                if (parts.Count == 0)
                {
                    continue;
                }
                Vector3 position = go.transform.position;
                parts.Add("at " + Math.Round(position.x) + "," + Math.Round(position.y));
                Vector3 scale = go.transform.lossyScale;
                if (Math.Abs(scale.x - 1f) > 0.001f) parts.Add("scale " + Math.Round(scale.x, 2).ToString(CultureInfo.InvariantCulture));
                output.WriteLine(go.transform.Path + " " + string.Join(" ", parts));
            }
        }

        /// <summary>Back to a fresh start: no objects, no time passed, the prefs file read again.</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Input.EndFrame();
            Input.held[0] = false;
            pointerEvents.Clear();
            pointer = null;
            pressed = clickHandler = dragHandler = null;
            PlayerPrefs.Reload();
        }
    }
}
