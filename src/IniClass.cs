using System;
using System.Collections.Generic;
using System.IO;

namespace Imaging.SQL
{
    /// <summary>
    /// Reads and writes a Windows-style ini file. Section and key names compare without case, and
    /// so does the file name: "Dolphin.ini" and "dolphin.ini" are the same file.
    /// </summary>
    public class IniClass
    {
        private string _path;

        public IniClass(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The file as it is on disk when only the case of its name differs from the given path.
        /// </summary>
        private string FilePath
        {
            get
            {
                if (File.Exists(_path))
                    return _path;

                string folder = Path.GetDirectoryName(Path.GetFullPath(_path));
                string name = Path.GetFileName(_path);
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        if (string.Equals(Path.GetFileName(file), name, StringComparison.OrdinalIgnoreCase))
                            return file;
                    }
                }
                return _path;
            }
        }

        private static bool IsSection(string line, string section)
        {
            string t = line.Trim();
            return t.StartsWith("[") && t.EndsWith("]") &&
                   string.Equals(t.Substring(1, t.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The index of the key's line within the section that starts at sectionLine, or -1.
        /// </summary>
        private static int FindKey(List<string> lines, int sectionLine, string key)
        {
            for (int i = sectionLine + 1; i < lines.Count && !lines[i].Trim().StartsWith("["); i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public string IniReadValue(string section, string key, string defaultValue)
        {
            string file = FilePath;
            if (!File.Exists(file))
                return defaultValue;

            List<string> lines = new List<string>(File.ReadAllLines(file));
            for (int s = 0; s < lines.Count; s++)
            {
                if (!IsSection(lines[s], section))
                    continue;
                int k = FindKey(lines, s, key);
                if (k >= 0)
                    return lines[k].Substring(lines[k].IndexOf('=') + 1).Trim();
            }
            return defaultValue;
        }

        /// <summary>
        /// A null value removes the key. Every write goes straight to the file, so nothing is
        /// left for the flush flag to do.
        /// </summary>
        public void IniWriteValue(string section, string key, string value, bool flush)
        {
            string file = FilePath;
            List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();

            int sectionLine = lines.FindIndex(l => IsSection(l, section));
            if (sectionLine < 0)
            {
                if (value == null)
                    return;
                lines.Add("[" + section + "]");
                sectionLine = lines.Count - 1;
            }

            int k = FindKey(lines, sectionLine, key);
            if (value == null)
            {
                if (k >= 0)
                    lines.RemoveAt(k);
            }
            else if (k >= 0)
                lines[k] = key + "=" + value;
            else
                lines.Insert(sectionLine + 1, key + "=" + value);

            File.WriteAllLines(file, lines);
        }
    }
}
