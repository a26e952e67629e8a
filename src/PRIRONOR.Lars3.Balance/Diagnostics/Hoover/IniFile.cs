using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// A settings file of "key=value" lines, read and written one key at a time. A missing file
    /// or key reads as null; writing creates the file and its folder.
    /// </summary>
    public class IniFile
    {
        private readonly string _path;
        private readonly object _lock = new object();

        public IniFile(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));

            _path = path;
        }

        public string Read(string key)
        {
            lock (_lock)
            {
                string value;
                return ReadAll().TryGetValue(key, out value) ? value : null;
            }
        }

        public void Write(string key, string value)
        {
            lock (_lock)
            {
                var values = ReadAll();
                values[key] = value ?? string.Empty;
                var folder = Path.GetDirectoryName(Path.GetFullPath(_path));
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                File.WriteAllLines(_path, values.Select(v => v.Key + "=" + v.Value));
            }
        }

        private Dictionary<string, string> ReadAll()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(_path))
            {
                return values;
            }

            foreach (var line in File.ReadAllLines(_path))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
                }
            }

            return values;
        }
    }
}
