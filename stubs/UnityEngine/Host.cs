// Stand-in for the Unity engine's player loop, Time and Input. Real Unity runs the loop itself;
// here the host program (example/ or a test) drives it through Host.Frame and sets input states.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        LeftShift = 304,
        LeftControl = 306
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        /// <summary>The host's entry: holds or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) held.Add(key); else held.Remove(key);
        }
    }

    /// <summary>The host's entry into the player loop (Unity has no such public call).</summary>
    public static class Host
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        internal static void Register(MonoBehaviour b) { behaviours.Add(b); }

        /// <summary>
        /// One frame: advances Time, then for each live behaviour whose game object is active,
        /// in the order they were created, calls Start once before its first Update, then Update.
        /// </summary>
        public static void Frame(float deltaTime = 0.1f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            behaviours.RemoveAll(b => b.m_destroyed);
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b == null || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                if (!b.m_started)
                {
                    b.m_started = true;
                    b.SendMessage("Start");
                }
                if (b != null) b.SendMessage("Update");
            }
        }

        /// <summary>Unloads the scene: destroys every game object that holds a behaviour.</summary>
        public static void Clear()
        {
            foreach (MonoBehaviour b in behaviours.ToList()) Object.Destroy(b.gameObject);
            behaviours.Clear();
        }

        public static void Frames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }
    }
}
