// Engine stand-in: plain replacement of the engine's time, device, player prefs, input, asset store and scene (not the real engine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private const float DefaultFixedDeltaTime = 0.02f;
        private const float DefaultMaximumParticleDeltaTime = 0.03f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float maximumParticleDeltaTime { get; set; } = DefaultMaximumParticleDeltaTime;

        public static float fixedDeltaTime { get; set; } = DefaultFixedDeltaTime;

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            frameCount = 0;
            fixedDeltaTime = DefaultFixedDeltaTime;
            maximumParticleDeltaTime = DefaultMaximumParticleDeltaTime;
        }
    }

    public enum RuntimePlatform
    {
        Android,
        LinuxPlayer
    }

    public static class Application
    {
        private static RuntimePlatform? platformValue;
        private static string dataPath;

        /// <summary>
        /// Fixed at true here; Unity reports false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        // A Linux player unless UNITY_PLATFORM names another.
        public static RuntimePlatform platform
        {
            get => platformValue ??= DefaultPlatform();
            // Unity's platform has no setter and reports where the player really runs.
            set => platformValue = value;
        }

        // Setting it makes PlayerPrefs read from the new folder.
        public static string persistentDataPath
        {
            // Unity works this path out per platform from the project's company and product names,
            // and it has no setter.
            get => dataPath ??= Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "traffic-junction");
            set
            {
                dataPath = value;
                PlayerPrefs.Forget();
            }
        }

        private static RuntimePlatform DefaultPlatform()
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
            if (!string.IsNullOrEmpty(setting))
            {
                return Enum.TryParse(setting, true, out RuntimePlatform named) && Enum.IsDefined(named)
                    ? named
                    : throw new InvalidOperationException($"UNITY_PLATFORM '{setting}' is not one of: {string.Join(", ", Enum.GetNames<RuntimePlatform>())}.");
            }
            return RuntimePlatform.LinuxPlayer;
        }
    }

    public static class SystemInfo
    {
        private static int? memoryMegabytes;

        // This machine's memory in MB unless UNITY_SYSTEM_MEMORY_MB gives another.
        public static int systemMemorySize
        {
            get => memoryMegabytes ??= DefaultMemory();
            // Unity's systemMemorySize has no setter.
            set => memoryMegabytes = value;
        }

        private static int DefaultMemory()
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_SYSTEM_MEMORY_MB");
            if (!string.IsNullOrEmpty(setting))
            {
                return int.TryParse(setting, NumberStyles.Integer, CultureInfo.InvariantCulture, out int megabytes)
                    ? megabytes
                    : throw new InvalidOperationException($"UNITY_SYSTEM_MEMORY_MB '{setting}' is not a whole number.");
            }
            return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        }
    }

    // Kept in persistentDataPath/playerprefs.txt, one "key<TAB>value" a line; written on every SetInt.
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in values)
            {
                lines.Add(pair.Key + "\t" + pair.Value.ToString(CultureInfo.InvariantCulture));
            }
            // Unity defers the disk write until PlayerPrefs.Save or quitting, and it keeps the
            // data in a platform-specific store rather than this text file.
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Forget()
        {
            values = null;
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values != null)
                {
                    return values;
                }
                values = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.LastIndexOf('\t');
                        if (tab > 0 && int.TryParse(line.Substring(tab + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                        {
                            values[line.Substring(0, tab)] = value;
                        }
                    }
                }
                return values;
            }
        }
    }

    // Pointer input: only button 0 exists. The host presses and lifts; the edges last one frame.
    public static class Input
    {
        private static bool held;
        private static bool pressed;
        private static bool lifted;

        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && lifted;

        public static void PressPointer()
        {
            if (!held)
            {
                held = true;
                pressed = true;
            }
        }

        public static void LiftPointer()
        {
            if (held)
            {
                held = false;
                lifted = true;
            }
        }

        internal static void ClearEdges()
        {
            pressed = false;
            lifted = false;
        }

        internal static void Reset()
        {
            held = false;
            ClearEdges();
        }
    }

    // The asset store by name. A GameObject added here becomes an asset with its whole hierarchy:
    // in no scene, given no messages and no physics; Instantiate makes normal copies of it.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string name) where T : Object
        {
            return assets.TryGetValue(name, out Object asset) ? asset as T : null;
        }

        /// <summary>
        /// Unity's Resources has no Add; its assets come from Resources folders built into the
        /// project.
        /// </summary>
        public static void Add(string name, Object asset)
        {
            assets[name] = asset;
            if (asset is GameObject gameObject)
            {
                MarkAsset(gameObject);
            }
        }

        internal static void MarkAsset(GameObject gameObject)
        {
            foreach (GameObject member in gameObject.Subtree())
            {
                member.isAsset = true;
            }
        }

        internal static void Clear()
        {
            foreach (Object asset in assets.Values)
            {
                asset.isDestroyed = true;
            }
            assets.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        // Parentless, non-asset objects not kept across loads, in creation order.
        public GameObject[] GetRootGameObjects()
        {
            return PlayerLoop.SceneRoots();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene();
        }
    }
}
