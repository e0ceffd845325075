// Stand-in for the Unity engine's devices and renderer: the screen, the camera, sprites, the animator,
// sound and gizmos keep their state and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FullScreenMode { FullScreenWindow, Windowed }

    public struct Resolution
    {
        public int width;
        public int height;

        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        static readonly Resolution[] available =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };

        public static Resolution[] resolutions => (Resolution[])available.Clone();
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, FullScreenMode mode)
            => SetResolution(width, height, mode != FullScreenMode.Windowed);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // Cámara ortográfica: píxeles desde la esquina inferior izquierda; z, la distancia a la cámara.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Ignores the camera's rotation and treats every camera as orthographic, unlike Unity,
            // whose WorldToScreenPoint also handles rotation and perspective cameras.
            Vector3 d = position - transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(Screen.width / 2f * (1f + d.x / (orthographicSize * aspect)),
                               Screen.height / 2f * (1f + d.y / orthographicSize), d.z);
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public int sortingOrder { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        /// <summary>
        /// Matches the stored name exactly, unlike Unity, where IsName also accepts the full
        /// Layer.State path.
        /// </summary>
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        string state = "";

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool value) && value;
        /// <summary>
        /// A trigger stays true here, while Unity resets it once a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Canvas : Behaviour { }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
