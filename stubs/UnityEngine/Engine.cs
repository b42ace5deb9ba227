// Stand-in of Unity's engine services: Time, Debug, Application, Screen, SystemInfo, Input, PlayerPrefs, coroutine yields, attributes, Android classes (inert).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        // Scaled by timeScale.
        public static float deltaTime { get { return StandIn.deltaTime; } }
        public static float time { get { return StandIn.time; } }
        public static float unscaledDeltaTime { get { return StandIn.unscaledDeltaTime; } }
        // The sum of the frames' unscaled times.
        public static float realtimeSinceStartup { get { return StandIn.realtime; } }
        public static float timeScale { get { return StandIn.timeScale; } set { StandIn.timeScale = value; } }
    }

    public static class Debug
    {
        public static void Log(object message) { StandIn.LogTo(false, Text(message)); }
        public static void LogWarning(object message) { StandIn.LogTo(false, "Warning: " + Text(message)); }
        public static void LogError(object message) { StandIn.LogTo(true, "Error: " + Text(message)); }

        internal static void LogException(Exception e) { StandIn.LogTo(true, "Exception: " + e); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Fixed values: this stub always reports a Windows player outside the editor, whereas
        /// Unity reports where the code is actually running.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        // Set by the host.
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin");
        // Set by the host.
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        // Set by the host.
        public static string version { get; set; } = "1.0";

        /// <summary>
        /// This stub only logs the address, while Unity opens it with the system's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        // Sets StandIn.quitRequested, which the host reads.
        public static void Quit() { StandIn.quitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 720 by 1280, whereas Unity reports the current screen or window
        /// resolution.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed strings in this stub, so every run looks like the same machine; Unity reads these
        /// values from the device.
        /// </summary>
        public static string deviceModel { get { return "StandIn PC"; } }
        public static string deviceName { get { return "standin"; } }
        public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
        public static string operatingSystem { get { return "Windows 10 (10.0.0) 64bit"; } }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        LeftControl = 306, LeftAlt = 308,
    }

    // Keys come from the host (StandIn.PressKey); taps go through NGUI, so the mouse is never pressed.
    public static class Input
    {
        public static bool anyKey { get { return StandIn.keysHeld.Count > 0; } }
        public static bool anyKeyDown { get { return StandIn.keysDown.Count > 0; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static bool GetKey(KeyCode key) { return StandIn.keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return StandIn.keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return StandIn.keysUp.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return false; }
    }

    // Kept in persistentDataPath/PlayerPrefs.json, written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string s) ? s : defaultValue;
        }

        /// <summary>
        /// This stub writes all keys to one JSON file of strings, whereas Unity's Windows player
        /// keeps them in the registry.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<System.Collections.IEnumerator> m_Stack = new Stack<System.Collections.IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_Frame;
        internal bool m_Done;
        internal bool m_Stopped;

        internal Coroutine() { }
    }

    // Scaled time.
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        internal readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        internal readonly float min;
        internal readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        internal readonly string m_Path;
        public AddComponentMenu(string menuName) { m_Path = menuName; }
    }

    // AddComponent adds the required component first when the object lacks one.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    // Android classes: inert on this platform, but for the AliPay SDK class (AliSDK.cs).
    public class AndroidJavaObject
    {
        internal readonly string m_ClassName;
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
        public void Call(string methodName, params object[] args)
        {
            if (m_ClassName == AliSDKActivity.ClassName) AliSDKActivity.Call(methodName, args);
        }
        public void CallStatic(string methodName, params object[] args) { }
        // A static field holding an object, such as the class's current activity, gives an object of that class.
        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(m_ClassName) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

// Namespaces the scripts name in using lines only.
namespace UnityEngine.UI { internal class NamespacePlaceholder { } }
namespace UnityEngine.SceneManagement { internal class NamespacePlaceholder { } }
namespace UnityEngine.EventSystems { internal class NamespacePlaceholder { } }
namespace UnityEngine.Events { internal class NamespacePlaceholder { } }
