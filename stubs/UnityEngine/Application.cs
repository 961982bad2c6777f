// Part of the stand-in for the Unity engine: Application (version, platform, paths, OpenURL, Quit).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string version => "1.0.0";
        public static string companyName => "Werewolf";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Werewolf")).FullName;

        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
        /// <summary>
        /// Only sets Player.QuitRequested; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => Player.QuitRequested = true;
    }
}
