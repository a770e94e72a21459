// Stand-in for the Unity engine's Resources folder and its asset types (Sprite, TextAsset,
// AudioClip, prefabs). Assets are read from the "Resources" folder beside the build:
//   NAME.prefab  a prefab, a plain JSON description (see PrefabReader)
//   NAME.png     a Sprite, sized from the PNG header
//   NAME.wav     an AudioClip
//   NAME.json / NAME.txt  a TextAsset
// A path names the file without its extension, as Resources.Load does.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>The folder assets are read from.</summary>
        internal static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out Object asset))
            {
                return asset;
            }
            asset = Read(path, type);
            if (asset != null)
            {
                loaded[(path, type)] = asset;
            }
            return asset;
        }

        private static Object Read(string path, Type type)
        {
            string baseName = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject) && File.Exists(baseName + ".prefab"))
            {
                return PrefabReader.Read(path, File.ReadAllText(baseName + ".prefab"));
            }
            if (type == typeof(Sprite) && File.Exists(baseName + ".png"))
            {
                byte[] png = File.ReadAllBytes(baseName + ".png");
                int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
                int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
                return new Sprite { name = name, path = path, width = width, height = height };
            }
            if (type == typeof(AudioClip) && File.Exists(baseName + ".wav"))
            {
                return new AudioClip { name = name };
            }
            if (type == typeof(TextAsset))
            {
                foreach (string extension in new[] { ".json", ".txt" })
                {
                    if (File.Exists(baseName + extension))
                    {
                        return new TextAsset(File.ReadAllText(baseName + extension)) { name = name };
                    }
                }
            }
            return null;
        }
    }

    public class Sprite : Object
    {
        internal string path;
        internal int width;
        internal int height;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AudioClip : Object
    {
    }
}
