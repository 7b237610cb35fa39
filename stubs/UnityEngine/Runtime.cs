// Stand-in for Unity's runtime services: Time, Debug, Application, scenes, Resources, PlayerPrefs (kept in a
// file under persistentDataPath), JsonUtility (public and [SerializeField] fields only) and the exception type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Game time, advanced by a fixed step each frame.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// Seconds since start.
        /// </summary>
        public static float time { get; internal set; }

        /// <summary>
        /// Seconds of one frame (fixed).
        /// </summary>
        public static float deltaTime => 0.05f;

        /// <summary>
        /// Frames run so far.
        /// </summary>
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Console logging.
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// True in development builds; a player's build (false) by default, host-settable.
        /// </summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine($"[Warning] {message}");

        public static void LogError(object message) => Console.WriteLine($"[Error] {message}");

        public static void LogException(Exception exception) => Console.WriteLine($"[Exception] {exception}");

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    /// <summary>
    /// The running player.
    /// </summary>
    public static class Application
    {
        private static string dataPath = Path.Combine(Path.GetTempPath(), "AudioGame");

        /// <summary>
        /// Always playing in this host.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Whether the game runs on a phone or tablet (host-settable, false by default).
        /// </summary>
        public static bool isMobilePlatform { get; set; }

        /// <summary>
        /// The game's version (host-settable).
        /// </summary>
        public static string version { get; set; } = "1.0";

        /// <summary>
        /// Where saves and preferences go (host-settable).
        /// </summary>
        public static string persistentDataPath
        {
            get => dataPath;
            set
            {
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>
        /// True for objects of the playing world.
        /// </summary>
        public static bool IsPlaying(Object obj) => isPlaying;

        /// <summary>
        /// Ends the host loop.
        /// </summary>
        public static void Quit(int exitCode = 0)
        {
            Host.QuitRequested = true;
        }
    }

    /// <summary>
    /// Assets registered by the host under a path.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Host.Resource(path) as T;
    }

    /// <summary>
    /// Player preferences, kept in PlayerPrefs.json under persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }

                return values;
            }
        }

        internal static void Reload() => values = null;

        private static void Store(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void SetFloat(string key, float value) => Store(key, value.ToString(CultureInfo.InvariantCulture));

        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;

        public static void SetString(string key, string value) => Store(key, value);

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;

        /// <summary>
        /// Writes the preferences file.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>
    /// JSON over the fields Unity serializes.
    /// </summary>
    public static class JsonUtility
    {
        private static JsonSerializerOptions Options(bool indented) => new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = indented,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object)
                        {
                            return;
                        }

                        var kept = info.Properties.Where(p => p.AttributeProvider is FieldInfo).ToList();
                        info.Properties.Clear();
                        kept.ForEach(info.Properties.Add);
                    },
                },
            },
        };

        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
    }

    /// <summary>
    /// An error raised by the engine or the game's checks.
    /// </summary>
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A loaded scene; the default value is invalid (a prefab's).
    /// </summary>
    public struct Scene
    {
        internal int handle;

        public string name { get; internal set; }

        public string path { get; internal set; }

        public bool IsValid() => handle != 0;
    }

    /// <summary>
    /// The active scene and asynchronous loads of a new one.
    /// </summary>
    public static class SceneManager
    {
        private static int nextHandle = 1;
        private static Scene active = new Scene { handle = nextHandle++, name = "Untitled", path = string.Empty };

        internal static readonly Scene DontDestroyScene = new Scene { handle = -1, name = "DontDestroyOnLoad", path = string.Empty };

        public static Scene GetActiveScene() => active;

        internal static Scene FindScene(int handle)
        {
            return handle == active.handle ? active : handle == DontDestroyScene.handle ? DontDestroyScene : default;
        }

        /// <summary>
        /// Loads a scene over a few frames; scene files are not written, so it starts empty. An empty path is an
        /// error and gives null, as in Unity.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("Scene '' couldn't be loaded because it has not been added to the build settings");
                return null;
            }

            var operation = new AsyncOperation(() => Open(Path.GetFileNameWithoutExtension(sceneName), sceneName));
            Engine.operations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Unloads the active scene's objects and makes a new empty scene active.
        /// </summary>
        internal static void Open(string name, string path)
        {
            var closing = Object.all.OfType<GameObject>().Where(go => go.transform.parent == null && go.scene.handle == active.handle).ToList();
            closing.ForEach(Engine.DestroyNow);
            active = new Scene { handle = nextHandle++, name = name, path = path };
            Console.WriteLine($"[Scene] {name} loaded");
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// A scene load in progress: progress grows each frame to 0.9, then the scene activates.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private readonly Action complete;

        internal AsyncOperation(Action complete)
        {
            this.complete = complete;
        }

        public float progress { get; private set; }

        public bool isDone { get; private set; }

        internal void Tick()
        {
            progress = Math.Min(0.9f, progress + 0.3f);
            if (progress >= 0.9f)
            {
                complete();
                progress = 1;
                isDone = true;
                Engine.operations.Remove(this);
            }
        }
    }
}
