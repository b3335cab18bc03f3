// Stand-in for the Unity engine (not Unity's code): values, time, screen, input, preferences, log
// and application, with only the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion { }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Abs(float value) => Math.Abs(value);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static int RoundToInt(float value) => (int)Math.Round(value);
        public static int FloorToInt(float value) => (int)Math.Floor(value);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Pow(float value, float power) => (float)Math.Pow(value, power);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
        public static float value => (float)random.NextDouble();
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 1/30 s here; Unity measures the real time between frames.
        /// </summary>
        public static float deltaTime => 1f / 30;
    }

    public static class Screen
    {
        // The host may set the width, as a device with another screen would have.
        public static int width { get; set; } = 1280;
        /// <summary>
        /// Fixed at 720 pixels here; Unity reports the height of the actual screen or window.
        /// </summary>
        public static int height => 720;
    }

    public enum KeyCode { Escape = 27 }

    // The pointer and keys that the host sets for the next frame.
    public static class Input
    {
        static bool held, wasHeld;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static void SetPointer(Vector3 position, bool pressed)
        {
            mousePosition = position;
            held = pressed;
        }

        public static void PressKey(KeyCode key) { keys.Add(key); }

        /// <summary>
        /// The button argument is ignored here, so any index reads the one pointer; Unity tells the
        /// mouse buttons apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => held && !wasHeld;
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonUp(int button) => !held && wasHeld;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        internal static void EndFrame()
        {
            wasHeld = held;
            keys.Clear();
        }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) { ints[key] = value; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // The host ends when this is raised.
        public static event Action quitting;

        public static void Quit() { quitting?.Invoke(); }

        // The proxy is this machine's only way out.
        public static NetworkReachability internetReachability =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy")) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
    }
}
