using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace MimeDex.SaveStorage
{
    /// <summary>Where and how saved objects are kept: written, read back, checked and removed by path.</summary>
    public interface ISaveManager
    {
        T FromString<T>(string text);

        void Save(object value, string path);

        bool Exists(string path);

        T Load<T>(string path);

        void Delete(string path);
    }

    /// <summary>Saved objects as XML files (XmlSerializer); a relative path is taken from the persistent data folder.</summary>
    public class FileSaveManager : ISaveManager
    {
        public static string PathOf(string path) => Path.Combine(Application.persistentDataPath, path);

        public T FromString<T>(string text)
        {
            using (var reader = new StringReader(text))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public void Save(object value, string path)
        {
            var file = PathOf(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var stream = File.Create(file))
            {
                new XmlSerializer(value.GetType()).Serialize(stream, value);
            }
        }

        public bool Exists(string path) => File.Exists(PathOf(path));

        public T Load<T>(string path) => FromString<T>(File.ReadAllText(PathOf(path)));

        public void Delete(string path) => File.Delete(PathOf(path));
    }
}
