using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using App.Menus;
using Xunit;

namespace Torlevik.Tests
{
    public class StringTableTests
    {
        [Fact]
        public void KeyInTableResolvesAndMissingKeyThrowsNamingIt()
        {
            Assert.False(string.IsNullOrEmpty(StringTable.Lookup(600971)));
            Assert.Equal(StringTable.Lookup(600971), StringTable.Get(0x92b8b));
            KeyNotFoundException error = Assert.Throws<KeyNotFoundException>(() => StringTable.Lookup("no such key"));
            Assert.Contains("no such key", error.Message);
        }

        [Fact]
        public void EveryKeyUsedByTheBuiltFilesIsInTheTable()
        {
            string root = Repository.Root;
            XDocument project = XDocument.Load(Path.Combine(root, "src", "Torlevik.csproj"));
            HashSet<string> removed = new HashSet<string>(project.Descendants("Compile")
                .Select(c => (string)c.Attribute("Remove")).Where(r => r != null)
                .Select(r => Path.GetFullPath(Path.Combine(root, "src", r.Replace('\\', Path.DirectorySeparatorChar)))));
            IEnumerable<string> built = Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories)
                .Where(f => !removed.Contains(Path.GetFullPath(f)) && !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar));
            Regex use = new Regex(@"StringTable\.(?:Lookup|Get)\(\s*(0x[0-9a-fA-F]+|\d+|""[^""]*"")\s*\)");
            List<string> missing = new List<string>();
            foreach (string file in built)
                foreach (Match m in use.Matches(File.ReadAllText(file)))
                {
                    string key = m.Groups[1].Value;
                    try
                    {
                        if (key.StartsWith("0x"))
                            StringTable.Get(System.Convert.ToInt32(key, 16));
                        else if (key.StartsWith("\""))
                            StringTable.Lookup(key.Trim('"'));
                        else
                            StringTable.Lookup(int.Parse(key));
                    }
                    catch (KeyNotFoundException)
                    {
                        missing.Add(Path.GetFileName(file) + ": " + key);
                    }
                }
            Assert.Empty(missing);
        }
    }
}
