using App.Menus;
using TorlevikCryptorEngine;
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
    }
}
