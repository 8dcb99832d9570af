// Stand-in for UnityEngine.Application, Cursor and Screen (Unity engine): plain state the host can read.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // PERSISTENT_DATA_PATH, else ~/.unity-standin/persistent.
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (!string.IsNullOrEmpty(p)) return p;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "persistent");
            }
        }

        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;

        // Ends the host loop: StandIn.QuitRequested turns true and Step / Run run no more frames.
        public static void Quit() => StandIn.QuitRequested = true;
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }
}
