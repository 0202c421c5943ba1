// Stand-in for the rest of UnityEngine that the game calls: inspector attributes, Time, Debug,
// Application, Screen, PlayerPrefs, Camera, SpriteRenderer, Sprite and SceneManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
    }

    public static class Debug
    {
        public static void LogError(object message, Object context = null) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        /// <summary>Tells the host, which sends OnApplicationQuit and stops.</summary>
        public static void Quit() => Engine.quitRequested = true;
    }

    /// <summary>The screen size in pixels, set by the host.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    /// <summary>Float keys in a small text file, read on first use and written on Save. The file is
    /// PLAYERPREFS_PATH, else PlayerPrefs.txt in the user's application data folder.</summary>
    public static class PlayerPrefs
    {
        static string _path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UnityStandIn", "PlayerPrefs.txt");
        static Dictionary<string, float> _values;

        /// <summary>Setting it starts over from that file, as a new launch does.</summary>
        public static string path
        {
            get => _path;
            set { _path = value; _values = null; }
        }

        static Dictionary<string, float> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, float>();
                if (File.Exists(_path))
                    foreach (string line in File.ReadAllLines(_path))
                    {
                        int split = line.LastIndexOf('=');
                        if (split > 0) _values[line[..split]] = float.Parse(line[(split + 1)..], CultureInfo.InvariantCulture);
                    }
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out float value) ? value : defaultValue;

        public static void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_path)));
            File.WriteAllLines(_path, Values.Select(pair => pair.Key + "=" + pair.Value.ToString("R", CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>Orthographic only.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => Object.FindFirstObjectByType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
            Vector3 at = transform.position;
            return new Vector3(at.x + (2f * position.x / Screen.width - 1f) * halfWidth,
                               at.y + (2f * position.y / Screen.height - 1f) * halfHeight, at.z + position.z);
        }
    }

    public sealed class Sprite : Object { }

    /// <summary>Bounds are its size around its position.</summary>
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        public Vector2 size = new Vector2(1f, 1f);
        public Bounds bounds => new Bounds(transform.position, size);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene replaces the current one before the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.RequestLoad(sceneName);
        }
    }
}
