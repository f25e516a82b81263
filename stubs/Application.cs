// Stand-in for UnityEngine.Application, Debug, PlayerPrefs (kept in a file), LayerMask and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity-standin");

        /// <summary>Made when first asked for; settable (stand-in only), so tests and the host can choose where saved data goes.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Stand-in only: set by Quit, so the host's loop ends.</summary>
        public static bool QuitRequested { get; set; }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
            {
                if (!mb.destroyed && Engine.IsLive(mb.gameObject))
                {
                    Engine.Call(mb, "OnApplicationQuit");
                }
            }
            PlayerPrefs.Save(); // Unity writes PlayerPrefs to disk when the application quits
            QuitRequested = true;
        }

        internal static void Log(LogType type, string message, string stackTrace)
        {
            Console.Error.WriteLine(type == LogType.Log ? message : type + ": " + message + (type == LogType.Exception ? "\n" + stackTrace : ""));
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(LogType.Log, message?.ToString(), ""); }
        public static void LogError(object message) { Application.Log(LogType.Error, message?.ToString(), ""); }
        public static void LogException(Exception e) { Application.Log(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        /// <summary>Reads the file on first use, and again when persistentDataPath has changed.</summary>
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    values = new Dictionary<string, object>();
                    loadedFrom = FilePath;
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length == 3)
                            {
                                string v = Uri.UnescapeDataString(parts[2]);
                                values[Uri.UnescapeDataString(parts[1])] = parts[0] == "int" ? int.Parse(v)
                                    : parts[0] == "float" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> p in Values)
            {
                string type = p.Value is int ? "int" : p.Value is float ? "float" : "string";
                string v = p.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : p.Value.ToString();
                lines.Add(type + "\t" + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(v));
            }
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Reset()
        {
            values = null;
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table in this stub, while Unity reads them from the
        /// project's tag manager settings. NameToLayer still gives -1 for an unknown name, and the
        /// empty-name check keeps the blank slots from matching.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "NoBikeCollision", "EditorSelection", "Player1", "Player2", "Player3", "Player4" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] : "";
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute
    {
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        /// <summary>
        /// The tooltip text is dropped in this stub, whereas Unity's TooltipAttribute keeps it in
        /// its tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public sealed class TextAreaAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
