// Stand-in for Acr.Settings (old API; not served by the registry): a key-value store kept as
// JSON in a file, so values survive a restart. The host points it at its data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Acr.Settings
{
    public interface ISettings
    {
        T Get<T>(string key, T defaultValue = default(T));

        void Set<T>(string key, T value);
    }

    public static class Settings
    {
        public static ISettings Local { get; set; } = new FileSettings(Path.Combine(Directory.GetCurrentDirectory(), "settings.json"));
    }

    public class FileSettings : ISettings
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        public FileSettings(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public T Get<T>(string key, T defaultValue = default(T))
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : defaultValue;
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (_values)
            {
                _values[key] = JsonConvert.SerializeObject(value);
                Save();
            }
        }

        /// <summary>
        /// Written aside and moved in place, so a program started on the same folder meanwhile
        /// never reads a half-written file.
        /// </summary>
        private void Save()
        {
            File.WriteAllText(_path + ".tmp", JsonConvert.SerializeObject(_values, Formatting.Indented));
            if (File.Exists(_path))
            {
                File.Replace(_path + ".tmp", _path, null);
            }
            else
            {
                File.Move(_path + ".tmp", _path);
            }
        }
    }
}
