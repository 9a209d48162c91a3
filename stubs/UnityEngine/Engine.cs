// Stand-in for Unity's engine services the scripts call: Time, Random, Debug, Input, Cursor, Screen,
// Application, JsonUtility and the inspector attributes. The host (Host, tests) sets input and reads
// the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with 1 from the start, so even without InitState every run draws
        /// the same values, whereas Unity picks a different seed each run.
        /// </summary>
        static System.Random rng = new System.Random(1);

        public static void InitState(int seed) { rng = new System.Random(seed); }
        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so the maximum is never returned here, unlike Unity, where the
        /// float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Debug
    {
        /// <summary>Every message logged, prefixed with its kind: "Log: ", "Warning: " or "Error: ".</summary>
        public static readonly List<string> messages = new List<string>();
        /// <summary>
        /// DrawRay only records each ray in this list and takes no duration, where Unity draws the
        /// line in the Scene view.
        /// </summary>
        public static readonly List<(Vector3 start, Vector3 dir, Color color)> rays = new List<(Vector3, Vector3, Color)>();

        public static void Log(object message) => messages.Add("Log: " + message);
        public static void LogWarning(object message) => messages.Add("Warning: " + message);
        public static void LogError(object message) => messages.Add("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) => rays.Add((start, dir, color));
    }

    /// <summary>
    /// The numbers differ from Unity's, where A is 97 and Space is 32, and only these keys exist.
    /// </summary>
    public enum KeyCode
    {
        None, A, Space, Escape, LeftShift, LeftControl,
        JoystickButton4, JoystickButton5, JoystickButton7,
        Joystick1Button4, Joystick1Button5, Joystick1Button7,
        Joystick2Button4, Joystick2Button5, Joystick2Button7,
        Joystick3Button4, Joystick3Button5, Joystick3Button7,
        Joystick4Button4, Joystick4Button5, Joystick4Button7,
    }

    /// <summary>The host sets axes, buttons, keys and pads; Down and Up hold only for the frame they change in.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttons = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        public static string[] joystickNames = new string[0];

        public static void SetAxis(string name, float value) => axes[name] = value;

        public static void SetButton(string name, bool pressed)
        {
            if (pressed && buttons.Add(name)) buttonsDown.Add(name);
            if (!pressed && buttons.Remove(name)) buttonsUp.Add(name);
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && keys.Add(key)) keysDown.Add(key);
            if (!pressed && keys.Remove(key)) keysUp.Add(key);
        }

        /// <summary>
        /// The set value is returned at once, with no smoothing; an unknown name gives 0 here,
        /// where Unity reports the axis as not set up.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
        public static bool GetButton(string name) => buttons.Contains(name);
        public static bool GetButtonDown(string name) => buttonsDown.Contains(name);
        public static bool GetKey(KeyCode key) => Has(keys, key);
        public static bool GetKeyDown(KeyCode key) => Has(keysDown, key);
        public static bool GetKeyUp(KeyCode key) => Has(keysUp, key);
        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();

        /// <summary>JoystickButtonN stands for button N of any pad.</summary>
        static bool Has(HashSet<KeyCode> set, KeyCode key)
        {
            if (set.Contains(key)) return true;
            string name = key.ToString();
            if (!name.StartsWith("JoystickButton")) return false;
            foreach (KeyCode k in set)
                if (k.ToString().StartsWith("Joystick") && k.ToString().EndsWith(name.Substring(8))) return true;
            return false;
        }

        internal static void EndFrame()
        {
            buttonsDown.Clear();
            buttonsUp.Clear();
            keysDown.Clear();
            keysUp.Clear();
        }

        internal static void Reset()
        {
            axes.Clear();
            buttons.Clear();
            keys.Clear();
            EndFrame();
            joystickNames = new string[0];
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Application
    {
        /// <summary>
        /// This is a fixed folder under the system temp directory, not Unity's folder for each
        /// application.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in");
    }

    /// <summary>Serializes the public fields of a plain class.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json also writes public properties and ignores [NonSerialized], unlike
        /// Unity's JsonUtility, which handles serializable fields only.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>Scene operations finish at once here.</summary>
    public class AsyncOperation : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type type) { m_Type0 = type; }
        public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
        public RequireComponent(Type type, Type type2, Type type3) { m_Type0 = type; m_Type1 = type2; m_Type2 = type3; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    /// <summary>
    /// Range, Header, Tooltip and TextArea throw away their arguments, while Unity's keep them in
    /// public fields, such as min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
