// Stand-in for the engine's platform services: Application (platform and bundle id, set by the
// host), SystemInfo (read from this machine), Screen, Debug (the console), Random, Resources
// (text assets read from Resources/ beside the built game) and the script attributes.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string bundleIdentifier { get; set; } = "";
        public static bool isPlaying { get; internal set; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("EXCEPTION: " + exception);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        /// <summary>An int from min to max, max excluded.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/path.json or .txt beside the built game; null when there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string extension in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
