using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Keeps data as JSON files under Application.persistentDataPath. The object loaded or saved
    /// for a file is kept and handed back by later loads, so every reader shares it.
    /// </summary>
    public class DataSaver : Singleton<DataSaver>
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public T Load<T>(string path) where T : new()
        {
            string file = Application.persistentDataPath + path;
            if (loaded.TryGetValue(file, out object data))
                return (T)data;

            T result = File.Exists(file) ? JsonUtility.FromJson<T>(File.ReadAllText(file)) : new T();
            loaded[file] = result;
            return result;
        }

        public void Save<T>(string path, T data)
        {
            string file = Application.persistentDataPath + path;
            loaded[file] = data;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonUtility.ToJson(data));
        }
    }
}
