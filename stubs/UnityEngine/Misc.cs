// Part of the stand-in for the Unity engine: Debug, Time, Screen, Application, JsonUtility, attributes, assets and small components.
using System;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();
        /// <summary>
        /// Messages go to standard output, with warnings and errors marked only by a text prefix,
        /// where Unity's console keeps a log type and stack trace for each entry.
        /// </summary>
        public static void Log(object message) => Write("", message);
        internal static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        static void Write(string prefix, object message)
        {
            lock (gate) Console.Out.WriteLine(prefix + (message ?? "Null"));
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        internal static float deltaTime { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size stays at 1920 by 1080 unless set internally, while Unity reports the actual
        /// screen or window size.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static int sleepTimeout { internal get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        internal const int SystemSetting = -2;
    }

    public static class Application
    {
        // The folder named by GAME_DATA_PATH (default: <temp>/game-data), created when missing.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft writes public properties as well as public fields and skips private
        /// [SerializeField] fields, whereas Unity's JsonUtility writes only public and
        /// [SerializeField] fields and no properties.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    // Assets: blank placeholders named after their files (see Resources).
    public class Sprite : Object { internal Sprite() { } }
    public class Material : Object { internal Material() { } }

    public class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; } = 1;
    }

    // No sound: it only keeps time. isPlaying holds from Play until Stop/Pause or the end of the clip.
    public class AudioSource : Behaviour
    {
        internal bool loop; // layout key loop=true
        float start, pausedAt = -1;
        bool playing;
        public AudioClip clip { internal get; set; }
        public float volume { internal get; set; } = 1;
        public bool isPlaying => playing && clip is not null && (loop || Time.time - start < clip.length);

        public void Play()
        {
            start = pausedAt >= 0 ? Time.time - pausedAt : Time.time;
            pausedAt = -1;
            playing = true;
        }

        public void Pause()
        {
            if (isPlaying) pausedAt = Time.time - start;
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            pausedAt = -1;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { internal get; set; } = 60;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { internal get; set; } = 1;
        public bool interactable { internal get; set; } = true;
        public bool blocksRaycasts { internal get; set; } = true;
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { internal VideoClip() { } }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip { internal get; set; }
        internal bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip is not null;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.SceneManagement
{
    internal static class SceneManagementMarker { }
}
