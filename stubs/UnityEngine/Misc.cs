// Stand-in for UnityEngine's time, input, camera, screen, canvas, sprites, colliders, debug log, random, application and attributes (Unity engine, not served by any registry).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Always one sixtieth of a second in this stub, whatever the frame took; in Unity it is
        /// the measured time of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time => (float)Engine.time;
        public static int frameCount => Engine.frame;
    }

    public enum KeyCode
    {
        None = 0, Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode k) => keys.Contains(k);
        public static bool GetMouseButton(int b) => held[b];
        public static bool GetMouseButtonDown(int b) => down[b];
        public static bool GetMouseButtonUp(int b) => up[b];
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        public static void PressKey(KeyCode k) => keys.Add(k);
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetMouseButton(int button, bool isHeld)
        {
            if (held[button] == isHeld) return;
            held[button] = isHeld;
            (isHeld ? down : up)[button] = true;
        }
        internal static void EndFrame()
        {
            keys.Clear();
            axes.Clear();
            Array.Clear(down);
            Array.Clear(up);
        }
        internal static void Reset()
        {
            EndFrame();
            Array.Clear(held);
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub; in Unity these give the size of the game window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        /// <summary>
        /// Takes the first enabled camera on an active scene object, whatever its tag; Unity's
        /// Camera.main only looks at cameras tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get => Engine.objects.Where(g => g.inScene && g.activeInHierarchy).SelectMany(g => g.comps.OfType<Camera>()).FirstOrDefault(c => c.en);
        }
        float Unit => 2f * orthographicSize / Screen.height;
        /// <summary>
        /// Orthographic math that ignores the camera's rotation, even with orthographic false;
        /// Unity uses the camera's full projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var p = transform.position;
            return new Vector3(p.x + (s.x - Screen.width / 2f) * Unit, p.y + (s.y - Screen.height / 2f) * Unit, p.z + s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / Unit + Screen.width / 2f, (w.y - p.y) / Unit + Screen.height / 2f, w.z - p.z);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    // The canvas is in screen space: a UI object's world position is in screen pixels.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 d = (Vector3)screenPoint - rect.position, s = rect.lossyScale;
            localPoint = new Vector2(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y);
            return true;
        }
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        internal bool Contains(Vector2 p)
        {
            Vector2 c = transform.position;
            return Math.Abs(p.x - c.x) <= size.x / 2 && Math.Abs(p.y - c.y) <= size.y / 2;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
        public static bool isDebugBuild => false; // the host plays a release build
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }

    public static class Application
    {
        public static string version => "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only prints the URL in this stub; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
        public static void Quit()
        {
            foreach (var c in Engine.SceneObjects.SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList())
                if (c.live) Engine.Send(c, "OnApplicationQuit");
            Engine.QuitRequested = true;
        }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    /// <summary>
    /// The type is not kept, so this attribute cannot make the required component be added, as
    /// Unity does.
    /// </summary>
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
