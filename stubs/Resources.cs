// Stand-in for Unity's assets and audio: Resources.Load/LoadAll read files under Engine.ResourcesFolder
// (.csv/.txt text, .png sprites, .wav clips, .json prefab layouts); AudioSource only keeps the playing state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object { }

    public class Font : Object
    {
        internal static readonly Font Default = new Font { name = "Arial" };
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>
        /// Only these file kinds load. For any other T, Font included, no file is looked for, so
        /// Load gives null, whereas Unity loads assets of any type.
        /// </summary>
        static string[] Extensions(Type type) =>
            type == typeof(TextAsset) ? new[] { ".csv", ".txt" } :
            type == typeof(Sprite) ? new[] { ".png" } :
            type == typeof(AudioClip) ? new[] { ".wav" } :
            type == typeof(GameObject) ? new[] { ".json" } : new string[0];

        /// <summary>The same asset object for the same path, as in Unity; null when absent.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Extensions(typeof(T)).Select(ext => Path.Combine(Engine.ResourcesFolder, path + ext)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            if (s_cache.TryGetValue(file, out var cached)) return (T)cached;
            Object asset;
            if (typeof(T) == typeof(TextAsset)) asset = new TextAsset { text = File.ReadAllText(file) };
            else if (typeof(T) == typeof(AudioClip)) asset = new AudioClip { length = WavLength(File.ReadAllBytes(file)) };
            else if (typeof(T) == typeof(GameObject)) asset = Layout.BuildPrefab(file);
            else asset = new Sprite();
            asset.name = Path.GetFileNameWithoutExtension(file);
            s_cache[file] = asset;
            return (T)asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Engine.ResourcesFolder, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => Extensions(typeof(T)).Contains(Path.GetExtension(f)))
                .Select(f => Path.GetRelativePath(Engine.ResourcesFolder, f))
                .Select(f => Load<T>(Path.ChangeExtension(f, null).Replace('\\', '/')))
                .ToArray();
        }

        // Seconds of sound: the "data" chunk's size over the "fmt " chunk's byte rate.
        static float WavLength(byte[] wav)
        {
            int byteRate = 0;
            for (int pos = 12; pos + 8 <= wav.Length; pos += 8 + BitConverter.ToInt32(wav, pos + 4))
            {
                var id = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, pos + 16);
                if (id == "data") return byteRate == 0 ? 0 : (float)BitConverter.ToInt32(wav, pos + 4) / byteRate;
            }
            return 0;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_clip;
        [SerializeField] float m_volume = 1;
        [SerializeField] bool m_loop;
        bool m_playing;
        float m_startTime;

        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public float volume { get => m_volume; set => m_volume = value; }
        public bool loop { get => m_loop; set => m_loop = value; }

        /// <summary>True for the clip's length after Play, or until Pause or Stop for a loop.</summary>
        public bool isPlaying => m_playing && m_clip != null && (m_loop || Time.time < m_startTime + m_clip.length);

        public void Play()
        {
            m_playing = true;
            m_startTime = Time.time;
        }

        public void Pause() => m_playing = false;
    }
}
