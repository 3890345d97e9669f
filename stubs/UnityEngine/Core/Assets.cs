// Stand-in for UnityEngine's Resources, TextAsset, ScriptableObject and PlayerPrefs (engine, not rebuilt): Resources reads the
// files shipped in src/Resources (copied beside the build); PlayerPrefs keeps its values in a file in the persistent data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A text or binary file used as an asset.</summary>
    public class TextAsset : Object
    {
        [SerializeField] string m_Text;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text => m_Text;

        public override string ToString() => m_Text;
    }

    /// <summary>An asset object holding data, made with CreateInstance.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(so, 0);
            Awaken(so);
            return so;
        }

        internal static void Awaken(ScriptableObject so)
        {
            foreach (var message in new[] { "Awake", "OnEnable" })
            {
                var method = EngineLoop.FindMessage(so.GetType(), message, null);
                if (method != null)
                {
                    EngineLoop.Call(so, method, null);
                }
            }
        }
    }

    /// <summary>Assets loaded by path from the Resources folder.</summary>
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".xml", ".txt", ".json", ".csv", ".bytes", ".tsv", ".html", ".yaml" };

        /// <summary>The folder the assets are read from: the Resources folder beside the build.</summary>
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                var prefab = Prefabs.Load(Path.Combine(Folder, path + ".prefab"));
                if (prefab != null)
                {
                    return prefab;
                }
            }
            var image = Path.Combine(Folder, path + ".png");
            // Asked for a plain Object, an image path does not give its texture here (only a
            // prefab or text file at that path can be returned), unlike Unity, which returns the
            // image's Texture2D.
            if ((type == typeof(Sprite) || type == typeof(Texture2D)) && File.Exists(image))
            {
                // Art is not shipped: a blank placeholder of the image's size stands for it.
                var header = File.ReadAllBytes(image);
                var texture = new Texture2D(BigEndian(header, 16), BigEndian(header, 20)) { name = Path.GetFileName(path) };
                return type == typeof(Texture2D) ? texture : (Object)Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (var ext in TextExtensions)
                {
                    var file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file))
                    {
                        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                    }
                }
            }
            return null;
        }

        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }

    /// <summary>Player settings kept between runs, in a file in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                var path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (var line in File.ReadAllLines(path))
                        {
                            var tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
            => Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : defaultValue;

        /// <summary>
        /// Values are kept as text here, so a key set with SetInt or SetFloat comes back as its
        /// number's text, unlike Unity, which returns the default for a key of another type.
        /// </summary>
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => Set(key, value ?? "");

        static void Set(string key, string value)
        {
            // Every Set and DeleteKey writes the file at once, unlike Unity, which keeps changes
            // in memory until Save is called or the application quits.
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }
}
