// Plain stand-in for the Unity engine: the application, time, log, Resources, inspector
// attributes and key codes. The host sets what Unity would set.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor { get; set; } = true;
        public static bool isPlaying { get; set; }
        /// <summary>The project's Assets folder on disk.</summary>
        public static string dataPath { get; set; } = "Assets";
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// An asset stored at Assets/Resources/path.ext, else the text file
        /// dataPath/Resources/path.txt; null when neither is there.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string prefix = "Assets/Resources/" + path + ".";
            Object asset = Engine.assets.Where(a => a.Key.StartsWith(prefix) && !a.Key.Substring(prefix.Length).Contains('/')).Select(a => a.Value).FirstOrDefault(systemTypeInstance.IsInstanceOfType);
            string file = Application.dataPath + "/Resources/" + path + ".txt";
            // Only .txt is read from disk here, while Unity also returns a TextAsset for other
            // text extensions such as .json, .bytes or .csv.
            if (asset == null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
            { asset = new TextAsset(File.ReadAllText(file)); }
            return asset;
        }
    }

    public sealed class WaitForEndOfFrame { }

    public enum KeyCode { None = 0, M = 109 }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }
}
