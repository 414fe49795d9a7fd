using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace App.Menus
{
    /// <summary>
    /// The program's string table: the embedded text file Resources/StringTable.txt, one entry a line,
    /// KEY&lt;TAB&gt;TEXT, TEXT with \n, \r, \t and \\ escapes. A key that is not in the table is an error.
    /// </summary>
    internal static class StringTable
    {
        static readonly Dictionary<string, string> entries = Load();

        internal static string Lookup(int id)
        {
            return Lookup(id.ToString());
        }

        internal static string Get(int id)
        {
            return Lookup(id.ToString());
        }

        internal static string Lookup(string key)
        {
            string text;
            if (!entries.TryGetValue(key, out text))
                throw new KeyNotFoundException("String table: no entry for key " + key);
            return text;
        }

        static Dictionary<string, string> Load()
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            using (Stream stream = typeof(StringTable).Assembly.GetManifestResourceStream("StringTable.txt"))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        table[line.Substring(0, tab)] = Unescape(line.Substring(tab + 1));
                }
            }
            return table;
        }

        static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0)
                return text;
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    c = next == 'n' ? '\n' : next == 'r' ? '\r' : next == 't' ? '\t' : next;
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
