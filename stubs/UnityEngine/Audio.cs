// Stand-ins for Unity's AudioClip, AudioSource and AudioListener: no sound is played, but a
// clip plays for its length in game time.
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }

        /// <summary>
        /// Reads a clip's length from a WAV file's fmt and data chunks.
        /// </summary>
        internal static AudioClip FromWav(string name, string path)
        {
            using BinaryReader reader = new BinaryReader(File.OpenRead(path));
            reader.BaseStream.Position = 12;
            int byteRate = 0;
            while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
            {
                string chunk = new string(reader.ReadChars(4));
                int size = reader.ReadInt32();
                long next = reader.BaseStream.Position + size + (size & 1);
                if (chunk == "fmt ")
                {
                    reader.BaseStream.Position += 8;
                    byteRate = reader.ReadInt32();
                }
                else if (chunk == "data")
                {
                    return new AudioClip { name = name, length = byteRate > 0 ? size / (float)byteRate : 0f };
                }
                reader.BaseStream.Position = next;
            }
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private float playedAt = float.NegativeInfinity;
        private float playedLength;

        public bool isPlaying => Player.time < playedAt + playedLength;

        public void Play()
        {
            playedAt = Player.time;
            playedLength = clip ? clip.length : 0f;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}
