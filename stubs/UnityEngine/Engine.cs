// Stand-in for Unity's engine statics (UnityEngine): Time, Screen, Input (mouse), PlayerPrefs (in
// memory), Random, Gizmos (nothing drawn), and Host, the one entry that is not Unity's: the host
// program runs each frame with it, as Unity's player loop would.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly List<(float due, MonoBehaviour mb, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        private static readonly List<(float due, IEnumerator routine)> routines = new List<(float, IEnumerator)>();

        /// <summary>One frame of <paramref name="deltaTime"/> seconds: Start and Update, then Invoke and coroutines that are due.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour mb in scene.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()))
            {
                if (mb.live && !mb.started)
                {
                    mb.started = true;
                    mb.Call("Start");
                }
                if (mb.live) mb.Call("Update");
            }
            foreach (var i in invokes.Where(i => i.due <= Time.time + 1e-4f).ToList())
            {
                invokes.Remove(i);
                if (!i.mb.gameObject.destroyed) i.mb.Call(i.method);
            }
            foreach (var r in routines.Where(r => r.due <= Time.time + 1e-4f).ToList())
            {
                routines.Remove(r);
                Step(r.routine);
            }
            Input.EndFrame();
        }

        /// <summary>An empty scene at time 0.</summary>
        public static void Clear()
        {
            scene.Clear();
            invokes.Clear();
            routines.Clear();
            Time.time = 0;
            Input.SetMouseButton(false);
            Input.EndFrame();
        }

        internal static void Later(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add((Time.time + delay, mb, method));
        }

        internal static void Step(IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            routines.Add((Time.time + (wait != null ? wait.seconds : 0), routine));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 800 by 480 in this stub; Unity reports the real screen or window size.
        /// </summary>
        public static int width = 800;
        public static int height = 480;
    }

    public static class Input
    {
        private static bool held, wasHeld;

        public static Vector3 mousePosition { get; set; }

        /// <summary>Set by the host: the first mouse button is held from the next frame on.</summary>
        public static void SetMouseButton(bool pressed) { held = pressed; }

        /// <summary>
        /// Only button 0 is tracked here; Unity also reports buttons 1 and 2, which this stub
        /// always answers false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }

        internal static void EndFrame() { wasHeld = held; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held only in memory for the run, unlike Unity, which saves the values to storage.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static float GetFloat(string key, float defaultValue) { return values.ContainsKey(key) ? (float)values[key] : defaultValue; }
        public static int GetInt(string key, int defaultValue) { return values.ContainsKey(key) ? (int)values[key] : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float value { get { return (float)random.NextDouble(); } }
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, while Unity's float Range includes
        /// max.
        /// </summary>
        public static float Range(float min, float max) { return min + value * (max - min); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
