// Stand-in for UnityEngine.Application, Screen, Input and KeyCode (the Unity engine is not part of this
// project): settings of the running player; the host sets the screen and delivers keys and taps.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The folder from the setting GAME_DATA_DIR, else ./persistent under the working directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(dir);
                return Path.GetFullPath(dir).TrimEnd('/');
            }
        }
        public static bool isPlaying { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static AsyncOperation LoadLevelAsync(int index) { return Player.LoadSceneAsync(index); }
        /// <summary>The player quits at the end of this frame.</summary>
        public static void Quit() { Player.QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static float dpi { get; internal set; } = 326f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        internal static KeyCode _keyDown, _keyUp;
        internal static bool _mouseHeld;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && _keyUp == key; }
        public static bool GetMouseButton(int button) { return button == 0 && _mouseHeld; }
    }
}
