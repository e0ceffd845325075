// Stand-in for the Unity engine: time, input, console, PlayerPrefs and the application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }

        // Dentro de FixedUpdate, deltaTime es el paso fijo, como en Unity.
        public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : frameDelta;

        internal static void BeginFrame(float unscaled)
        {
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            // The frame delta is not capped here, whereas Unity limits deltaTime to
            // Time.maximumDeltaTime.
            frameDelta = unscaled * timeScale;
            time += frameDelta;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = frameDelta = 0f;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    // El teclado y los ejes los pone el anfitrión (el ejemplo o una prueba).
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// The value set with SetAxis is returned at once with no smoothing, and an unknown axis
        /// gives 0, whereas Unity eases toward input and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => Math.Sign(GetAxis(axisName));

        // Pulsada durante el próximo frame y soltada en el siguiente.
        public static void Press(KeyCode key)
        {
            Hold(key);
            tapped.Add(key);
        }

        public static void Hold(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = Mathf.Clamp(value, -1f, 1f);

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode key in tapped) Release(key);
            tapped.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            tapped.Clear();
            axes.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    // En memoria; se escribe en el fichero con Save() y al salir de la aplicación, y se lee al arrancar.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string path { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            "unity3d", "Inazuma", "prefs.json");

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();

        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var stored = values.ToDictionary(p => p.Key, p => p.Value switch
            {
                int i => "i:" + i.ToString(CultureInfo.InvariantCulture),
                float f => "f:" + f.ToString("R", CultureInfo.InvariantCulture),
                _ => "s:" + p.Value
            });
            File.WriteAllText(path, JsonSerializer.Serialize(stored));
        }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)))
            {
                string text = p.Value.Substring(2);
                values[p.Key] = p.Value[0] switch
                {
                    'i' => int.Parse(text, CultureInfo.InvariantCulture),
                    'f' => float.Parse(text, CultureInfo.InvariantCulture),
                    _ => (object)text
                };
            }
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only prints the link, where Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }
}
