using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TorlevikIni
{
    /// <summary>
    /// An ini file ([section] then key=value lines), read and written as Windows' profile functions do:
    /// sections and keys ignore case, values are trimmed, a missing file, section or key reads as "".
    /// </summary>
    public class IniFile
    {
        public string Path;

        public IniFile(string path)
        {
            Path = path;
        }

        public string IniReadValue(string section, string key)
        {
            if (!File.Exists(Path))
                return "";
            string current = null;
            foreach (string raw in File.ReadAllLines(Path, Encoding.Default))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2).Trim();
                else if (current != null && string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    int equal = line.IndexOf('=');
                    if (equal > 0 && string.Equals(line.Substring(0, equal).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return line.Substring(equal + 1).Trim();
                }
            }
            return "";
        }

        /// <summary>Sets key in section (adding the section, the key or the file when missing).</summary>
        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = File.Exists(Path) ? new List<string>(File.ReadAllLines(Path, Encoding.Default)) : new List<string>();
            string entry = key + "=" + value;
            int sectionLine = -1;
            int insertAt = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (sectionLine >= 0)
                        break;
                    if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionLine = i;
                        insertAt = i + 1;
                    }
                }
                else if (sectionLine >= 0)
                {
                    int equal = line.IndexOf('=');
                    if (equal > 0 && string.Equals(line.Substring(0, equal).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = entry;
                        File.WriteAllLines(Path, lines.ToArray(), Encoding.Default);
                        return;
                    }
                    if (line != "")
                        insertAt = i + 1;
                }
            }
            if (sectionLine < 0)
            {
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, entry);
            File.WriteAllLines(Path, lines.ToArray(), Encoding.Default);
        }
    }
}
