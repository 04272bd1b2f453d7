// Stand-in for Unity's platform services: Time, Application, Screen, Input, QualitySettings,
// Debug, PlayerPrefs (a file in Application.persistentDataPath, written on change), Resources
// (text assets beside the program), the Android bridge (enough for a toast) and Social.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Engine.FrameTime; } }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// The identifier is fixed here, where Unity reports the bundle identifier the player was
        /// built with.
        /// </summary>
        public static string identifier = "com.example.arena";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get; private set; }
        internal static bool quitRequested;

        internal static void Reset(string dataPath)
        {
            persistentDataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            quitRequested = false;
            PlayerPrefs.Load();
        }

        public static bool QuitRequested { get { return quitRequested; } }

        /// <summary>
        /// Nothing is opened. The URL is only reported, where Unity hands it to the system browser
        /// or app.
        /// </summary>
        public static void OpenURL(string url) { Engine.Report("open URL " + url); }

        /// <summary>
        /// The program keeps running, since this only raises a flag and a report, while Unity shuts
        /// the player down.
        /// </summary>
        public static void Quit() { quitRequested = true; Engine.Report("quit"); }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

    public static class Screen
    {
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;

        static bool Portrait { get { return orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown; } }
        /// <summary>
        /// The sizes are fixed and depend on orientation alone, where Unity gives the real screen
        /// or window size.
        /// </summary>
        public static int width { get { return Portrait ? 1080 : 1920; } }
        public static int height { get { return Portrait ? 1920 : 1080; } }

        /// <summary>What the renderer shows: a plain frame in the camera's background colour.</summary>
        internal static RenderTexture Frame()
        {
            Camera cam = Camera.main;
            return new RenderTexture(width, height, cam != null ? cam.backgroundColor : Color.black);
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>True during the one frame in which the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }

        public static void Press(KeyCode key) { pressed.Add(key); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Report("log " + message); }
        public static void LogError(object message) { Engine.Report("error " + message); }
        public static void LogException(Exception e) { Engine.Report("exception " + e); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }

        /// <summary>
        /// Each change is written to the file at once, where Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, object value)
        {
            values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); Save(); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public sealed class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/NAME.txt beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only a .txt file can be found, and it always becomes a TextAsset. Asking for a type
            // a TextAsset can't be cast to throws an invalid cast here instead of giving null as
            // Unity does.
            return File.Exists(file) ? (T)(Object)new TextAsset(File.ReadAllText(file)) : null;
        }

        public static void UnloadUnusedAssets() { }
    }

    /// <summary>The Android bridge, enough for a toast: makeText keeps the text, show reports it.</summary>
    public class AndroidJavaObject
    {
        readonly string className;
        readonly object[] args;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; this.args = args; }

        public T GetStatic<T>(string field)
        {
            // Any int static field reads as 0 here, while Unity reads the Java field's value.
            if (typeof(T) == typeof(int)) return default(T);
            return (T)(object)new AndroidJavaObject(className + "." + field);
        }

        public T Call<T>(string method, params object[] callArgs) { return (T)(object)new AndroidJavaObject(method); }

        public T CallStatic<T>(string method, params object[] callArgs) { return (T)(object)new AndroidJavaObject(className + "." + method, callArgs); }

        public void Call(string method, params object[] callArgs)
        {
            if (className == "android.widget.Toast.makeText" && method == "show")
                Engine.Report("toast " + ((AndroidJavaObject)args[1]).args[0]);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>Routes every call to the active social platform (set by PlayGamesPlatform.Activate).</summary>
    public static class Social
    {
        public static ISocialPlatform Active;
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string id, double progress, Action<bool> callback) { Active.ReportProgress(id, progress, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string id, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }
}
