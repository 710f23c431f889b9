// Stand-in for Unity's Resources: loads assets from the Resources folder beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// A TextAsset from path.xml or path.txt, an AudioClip from path.wav, and any other
        /// ScriptableObject from an existing path.asset; null when there is no file.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (string extension in new[] { ".xml", ".txt" })
                {
                    if (File.Exists(file + extension))
                    {
                        return (T)(Object)new TextAsset { name = name, text = File.ReadAllText(file + extension) };
                    }
                }
            }
            else if (typeof(T) == typeof(AudioClip))
            {
                if (File.Exists(file + ".wav"))
                {
                    return (T)(Object)AudioClip.FromWav(name, file + ".wav");
                }
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && File.Exists(file + ".asset"))
            {
                T asset = (T)(Object)ScriptableObject.CreateInstance(typeof(T));
                asset.name = name;
                return asset;
            }
            return null;
        }
    }
}
