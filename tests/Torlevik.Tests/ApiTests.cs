using System.IO;
using App.Menus;
using TorlevikApi;
using Xunit;

namespace Torlevik.Tests
{
    public class ApiTests
    {
        [Fact]
        public void StrExtractTakesTheTextAfterTheNthBeginDelimiter()
        {
            // As FolderBrowserForm takes a group path's level-th part.
            Assert.Equal("Sales", Api.StrExtract("\\Sales\\Shops\\North\\", "\\", "\\", 1));
            Assert.Equal("Shops", Api.StrExtract("\\Sales\\Shops\\North\\", "\\", "\\", 2));
            Assert.Equal("", Api.StrExtract("\\Sales\\Shops\\North\\", "\\", "\\", 4));
            Assert.Equal("", Api.StrExtract("port=81", "<PORT>", "</PORT>"));
            Assert.Equal("81", Api.StrExtract("port=81", "="));
        }

        [Fact]
        public void JustExtIsTheLastExtensionWithoutItsDot()
        {
            // As RibbonCustomParam.load_assembly compares it with "DLL".
            Assert.Equal("DLL", Api.JustExt("C:\\Plugins\\v2.1\\Ribbon.DLL"));
            Assert.Equal("", Api.JustExt("/srv/v2.1/Ribbon"));
        }

        [Fact]
        public void CryptStrIsUndoneByItselfWithTheSameKey()
        {
            string crypted = Api.CryptStr("Admin!2024 é", "KEYKEYKEYKEY");
            Assert.NotEqual("Admin!2024 é", crypted);
            Assert.Equal("Admin!2024 é".Length, crypted.Length);
            Assert.Equal("Admin!2024 é", Api.CryptStr(crypted, "KEYKEYKEYKEY"));
        }

        [Fact]
        public void Xsha1IsTheSha1OfTheTextInHex()
        {
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Api.Xsha1("abc"));
        }

        [Fact]
        public void SettingsStoreWritesAndReadsBackIniValues()
        {
            // As DialUpLoginForm keeps the remembered login: the flag is written twice, the keys repeat in another section.
            string path = Path.Combine(Path.GetTempPath(), "torlevik-tests-" + System.Guid.NewGuid() + ".ini");
            try
            {
                SettingsStore settings = new SettingsStore(path);
                Assert.Equal("", settings.IniReadValue("DialUp", "Remember"));
                settings.IniWriteValue("DialUp", "Remember", "1");
                settings.IniWriteValue("DialUp", "User", "anna");
                settings.IniWriteValue("Other", "User", "bert");
                settings.IniWriteValue("DialUp", "Remember", "0");

                SettingsStore reread = new SettingsStore(path);
                Assert.Equal("0", reread.IniReadValue("DIALUP", "Remember"));
                Assert.Equal("anna", reread.IniReadValue("DialUp", "User"));
                Assert.Equal("bert", reread.IniReadValue("Other", "User"));
                Assert.Equal("", reread.IniReadValue("DialUp", "Password"));
                Assert.Single(File.ReadAllLines(path), line => line.StartsWith("Remember="));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
