// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, PlayerPrefs (a file),
// Input (set by the host), Resources, Physics (the ground plane y = 0 and box colliders) and Camera projections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Not smoothed as in Unity: it is the same value as deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = Engine.FrameStep;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public enum ThreadPriority { Low }

    public static class Application
    {
        static string dataPath;
        /// <summary>The folder named by the GAME_DATA_PATH setting, else "savedata" in the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "savedata");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        public static int targetFrameRate { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static event Action quitting;
        /// <summary>
        /// Raises quitting at once but does not stop the process, unlike Unity's player, which
        /// exits.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
        /// <summary>
        /// Only prints the address; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// The fullscreen argument is ignored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s) =>
            System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);

        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// Each SetInt, SetFloat, SetString and DeleteKey rewrites the whole file at once, where
        /// Unity keeps changes in memory until Save or quit.
        /// </summary>
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : 0;
        public static float GetFloat(string key) =>
            Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : 0f;
        public static string GetString(string key) => Values.TryGetValue(key, out var v) ? v : "";
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); Save(); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The host sets what the screen and buttons report.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static Vector3 acceleration { get; set; }
        public static HashSet<string> buttonsDown { get; } = new HashSet<string>();
        public static bool GetButtonDown(string name) => buttonsDown.Contains(name);
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type) =>
            Engine.AllObjects().SelectMany(g => g.components).Where(type.IsInstanceOfType).Cast<Object>().ToArray();
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
    }

    public static class QualitySettings
    {
        public static int qualityLevel { get; private set; }
        public static void SetQualityLevel(int level, bool applyExpensiveChanges) => qualityLevel = level;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        // The ground is the plane y = 0.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = -1)
        {
            // The ground plane is hit whatever layerMask says, and it needs no collider, unlike
            // Unity, where only colliders are hit.
            float d = Math.Abs(ray.direction.y) < 1e-6f ? -1 : -ray.origin.y / ray.direction.y;
            if (d < 0) d = float.MaxValue;
            // An enabled box collider on the mask's layers: the box (center, size) around its object, axis-aligned.
            foreach (var box in Resources.FindObjectsOfTypeAll(typeof(BoxCollider)).Cast<BoxCollider>())
                if (box.enabled && box.gameObject.activeInHierarchy && (layerMask & (1 << box.gameObject.layer)) != 0)
                    d = Math.Min(d, Enter(ray, box.transform.TransformPoint(box.center), Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f));
            hit = new RaycastHit { point = ray.origin + ray.direction * d };
            return d <= maxDistance;
        }

        /// <summary>Where a ray enters a box (center, half extents), or float.MaxValue.</summary>
        static float Enter(Ray ray, Vector3 c, Vector3 h)
        {
            // near starts at 0, so a ray that starts inside a box hits it at distance 0, while
            // Unity does not report a collider that contains the ray's origin.
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i] - c[i], dir = ray.direction[i], e = Math.Abs(h[i]);
                if (Math.Abs(dir) < 1e-6f) { if (Math.Abs(o) > e) return float.MaxValue; continue; }
                float t1 = (-e - o) / dir, t2 = (e - o) / dir;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.MaxValue;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        float Focal => Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float k = Focal / l.z;
            return new Vector3(Screen.width / 2f + l.x * k, Screen.height / 2f + l.y * k, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float k = s.z / Focal;
            var l = new Vector3((s.x - Screen.width / 2f) * k, (s.y - Screen.height / 2f) * k, s.z);
            return transform.position + transform.rotation * l;
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            var near = ScreenToWorldPoint(new Vector3(s.x, s.y, 1f));
            // The ray starts at the camera's position, not on the near clip plane as in Unity.
            return new Ray(transform.position, near - transform.position);
        }
    }
}
