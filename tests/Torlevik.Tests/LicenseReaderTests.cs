using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Menus;
using TorlevikApi;
using TorlevikCryptorEngine;
using TorlevikUi;
using Xunit;

namespace Torlevik.Tests
{
    public class LicenseReaderTests
    {
        [Fact]
        public void WithNoDongleTheFailedSearchCodeIsReturned()
        {
            ArticleInfo licence = LicenseReader.ReadLicense("USER");
            Assert.Equal("F" + Unikey.Net.Apis.UnikeyAppApis.NoDeviceFound, licence.Link);
            Assert.Equal("", licence.Author);
        }

        [Fact]
        public void NormalizeKeyPadsAStrongKeyAndRebuildsAWeakOne()
        {
            Assert.Equal("000000000000002864153790", LicenseReader.NormalizeKey("2864153790"));
            // padded, "123456789" gives two equal 8-byte thirds but for the parity bits: a weak TripleDES key
            Assert.Equal("00000123456789q987654321", LicenseReader.NormalizeKey("123456789"));
        }

        [Fact]
        public void TheLicenceBlobDecryptsWithTheKeyNormalizedFromTheHardwareId()
        {
            CryptorEngine.SecurityKey = LicenseReader.NormalizeKey("123456789");
            string blob = CryptorEngine.Encrypt("<D>Room</D><ED>2030-01-01</ED>", false);
            Assert.NotEqual("<D>Room</D><ED>2030-01-01</ED>", blob);
            Assert.Equal("<D>Room</D><ED>2030-01-01</ED>", CryptorEngine.Decrypt(blob, false));
        }

        [Fact]
        public void TheLicenceShieldWritesTheEncryptedLicenceRequestBesideTheProgram()
        {
            // The shield's menu in the mode that checks a licence file (SQL Azure), "Write a licence request", for an
            // English user, then a Dutch one: each reads the message in his language.
            ApiLangues langue = Globals.Langue;
            string theme = GlobalSettings.Theme, folder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N")) + "/", shown = null;
            StarterMainForm host = GlobalSettings.ItemHost;
            Directory.CreateDirectory(folder);
            Globals.TorlevikNomUtil = "Nordfisk";
            Globals.TorlevikNomSite = "Gent";
            Api.StopEventHandler stop = (sender, e) => { shown = e.Message; e.Handled = true; };
            Api.StopEvent += stop;
            Dialogs.StopBufferMessages = true;
            try
            {
                foreach (var user in new[] { Tuple.Create(ApiLangues.Anglais, 194444), Tuple.Create(ApiLangues.Neerlandais, 197824) })
                {
                    using (StarterMainForm form = Dossier.MainWindow())
                    {
                        Globals.Langue = user.Item1;
                        GlobalSettings.ItemHost = form;
                        GlobalSettings.Theme = folder;
                        MenuBuilder.BuildLicenceFileMenu();
                        form.logoBox.ContextMenu.MenuItems[1].PerformClick();
                    }
                    Assert.Equal(string.Format(StringTable.Lookup(user.Item2), Directory.GetFiles(folder, "*.req").Single()), shown);
                }
                string request = Directory.GetFiles(folder, "*.req").Single();
                CryptorEngine.SecurityKey = StringTable.Lookup(201675);
                Assert.Contains("Nordfisk", CryptorEngine.Decrypt(File.ReadAllText(request), false));
            }
            finally
            {
                Api.StopEvent -= stop;
                Dialogs.StopBufferMessages = false;
                CryptorEngine.SecurityKey = "";
                GlobalSettings.ItemHost = host;
                Directory.Delete(folder, true);
                GlobalSettings.Theme = theme;
                Globals.Langue = langue;
            }
        }
    }
}
