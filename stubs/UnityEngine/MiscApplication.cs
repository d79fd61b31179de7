// Stand-in for the engine's Application, Input, SystemInfo (the Android player on this machine, driven by the host) and the SocialPlatforms namespace.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public enum KeyCode { Escape = 27 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;

        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Unity only lets code read this property, but here it can be assigned and keeps whatever
        /// value it was last given.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath
        {
            get => dataPath ??= Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save");
            // Unity gives this property no setter. Setting it here also drops the cached
            // PlayerPrefs, so the next PlayerPrefs call reads playerprefs.json from the new
            // folder.
            set
            {
                dataPath = Path.GetFullPath(value);
                PlayerPrefs.Unload();
            }
        }
        public static string identifier => "com.example.cricketworldcup2019";
        public static string productName => "World Cup Cricket Fans";
        public static string version => "1.0";
        public static bool genuine => true;
    }

    public static class Input
    {
        static readonly HashSet<string> held = new();

        public static bool GetButton(string buttonName) => held.Contains(buttonName);

        public static void SetButton(string name, bool down)
        {
            if (down)
                held.Add(name);
            else
                held.Remove(name);
        }

        static KeyCode? keyDown;
        static int keyDownFrame;

        /// <summary>
        /// Only one key is tracked at a time, so a later PressKey replaces the earlier one, whereas
        /// Unity reports every key pressed in a frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keyDown == key && Time.frameCount == keyDownFrame;

        /// <summary>The key counts as pressed during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            keyDown = key;
            keyDownFrame = Time.frameCount + 1;
        }

        internal static void ReleaseAll()
        {
            held.Clear();
            keyDown = null;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName)));
        public static string deviceModel => "PC " + Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
