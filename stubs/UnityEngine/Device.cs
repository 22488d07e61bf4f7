// Stand-in for the engine's device and player services: time, input fed by the host, the
// on-screen keyboard, screen and application settings, logging, sound, saved preferences,
// resources, JSON, web requests, scene loading and the social platform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>The host runs frames in real time, so this is the time stepped so far.</summary>
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>One finger (or the left mouse button), set by the host.</summary>
    public static class Input
    {
        static bool down, wasDown;
        static Vector2 pos, lastPos;
        static Touch[] current = new Touch[0];

        public static bool multiTouchEnabled { get; set; }
        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static Vector3 mousePosition => pos;
        public static bool GetMouseButton(int button) => button == 0 && down;

        public static void Press(Vector2 position) { down = true; pos = position; }
        public static void Release() { down = false; }

        internal static void Reset() { down = wasDown = false; current = new Touch[0]; }

        internal static void BeginFrame()
        {
            if (down) current = new[] { new Touch { fingerId = 0, position = pos, phase = !wasDown ? TouchPhase.Began : pos != lastPos ? TouchPhase.Moved : TouchPhase.Stationary } };
            else current = wasDown ? new[] { new Touch { fingerId = 0, position = pos, phase = TouchPhase.Ended } } : new Touch[0];
            wasDown = down;
            lastPos = pos;
        }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        /// <summary>The last keyboard opened, which the host types into.</summary>
        public static TouchScreenKeyboard current;
        public string text;
        public bool done, wasCanceled;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
        {
            Host.Log("[keyboard] open: \"" + text + "\"");
            return current = new TouchScreenKeyboard { text = text };
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320;
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get; set; } = "Android OS 13 / API-33 (stand-in)";
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Spanish, ChineseSimplified, ChineseTraditional, Unknown }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } = LanguageOf(Environment.GetEnvironmentVariable("LANG"));
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "1.0";
        public static string persistentDataPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "data");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static int targetFrameRate { get; set; }

        /// <summary>The language of a locale name such as ja_JP.UTF-8.</summary>
        public static SystemLanguage LanguageOf(string locale)
        {
            string l = (locale ?? "").ToLowerInvariant().Replace('-', '_');
            if (l.StartsWith("zh_tw") || l.StartsWith("zh_hk") || l.StartsWith("zh_mo") || l.StartsWith("zh_hant")) return SystemLanguage.ChineseTraditional;
            if (l.StartsWith("zh")) return SystemLanguage.ChineseSimplified;
            if (l.StartsWith("ja")) return SystemLanguage.Japanese;
            if (l.StartsWith("ko")) return SystemLanguage.Korean;
            if (l.StartsWith("fr")) return SystemLanguage.French;
            if (l.StartsWith("de")) return SystemLanguage.German;
            if (l.StartsWith("es")) return SystemLanguage.Spanish;
            if (l.StartsWith("en")) return SystemLanguage.English;
            return SystemLanguage.Unknown;
        }

        public static void OpenURL(string url) => Host.Log("[open url] " + url);

        public static void Quit()
        {
            Host.Log("[quit]");
            Host.QuitRequested = true;
        }

        /// <summary>Writes a blank one-pixel PNG under persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(persistentDataPath);
            string path = Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
            Host.Log("[screenshot] " + path);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        public static void Log(object message) => Host.Log(message?.ToString());
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!mute) Host.Log("[sound] " + (clip == null ? "(none)" : clip.name));
        }
    }

    /// <summary>Kept in a file under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
    }

    /// <summary>Answers with what the host registered; null for an unknown name.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance) =>
            Host.assets.TryGetValue(path, out var list) ? list.FirstOrDefault(systemTypeInstance.IsInstanceOfType) : null;
        public static T[] LoadAll<T>(string path) where T : Object =>
            Host.assets.TryGetValue(path, out var list) ? list.OfType<T>().ToArray() : new T[0];
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>
    /// A GET of an http(s) address (the machine's proxy settings apply) or a read of a local file.
    /// It completes on its own, without the frame loop.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> request;

        public WWW(string url)
        {
            request = url.StartsWith("http://") || url.StartsWith("https://")
                ? Get(url)
                : Task.Run(() => File.ReadAllText(url.StartsWith("file://") ? url.Substring(7) : url));
        }

        static async Task<string> Get(string url)
        {
            using HttpResponseMessage response = await client.GetAsync(url);
            if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
            return await response.Content.ReadAsStringAsync();
        }

        public bool isDone => request.IsCompleted;
        public string text => request.IsCompletedSuccessfully ? request.Result : "";
        public string data => text;
        public string error => !request.IsCompleted || request.IsCompletedSuccessfully ? null : request.Exception.GetBaseException().Message;
    }

    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();

        /// <summary>The default platform: no account, so it shows no leaderboard and reports no score.</summary>
        class Local : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public void Authenticate(Action<bool> callback) => callback(false);
            public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
            public void ShowLeaderboardUI() { }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Host.Log("[scene] load " + sceneName);
            Host.LoadScene(sceneName);
        }
    }
}
