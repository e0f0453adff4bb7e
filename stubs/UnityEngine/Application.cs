// Stand-in for the Unity engine: Application. Platform is Android (a phone game);
// persistentDataPath comes from GAME_DATA_DIR, else the folder "data" in the working directory.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // Host settings.
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string version = "1.0";
        public static bool isEditor { get { return false; } }
        public static bool isPlaying = true;
        public static int targetFrameRate = -1;

        // What the game asked for (the host reads these).
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested;
        public static event Action quitting;

        // Every message Debug logs (no stack trace here); the host keeps its own record from it.
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void messageLogged(string condition, LogType type)
        {
            logMessageReceived?.Invoke(condition, string.Empty, type);
        }

        static string dataDir;

        public static string persistentDataPath
        {
            get
            {
                if (dataDir == null)
                {
                    string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
                    dataDir = Path.GetFullPath(dir);
                }
                Directory.CreateDirectory(dataDir);
                return dataDir;
            }
            set { dataDir = value == null ? null : Path.GetFullPath(value); }
        }

        // The folder beside the built game (where Resources is copied).
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            quitRequested = true;
            quitting?.Invoke();
        }
    }
}
