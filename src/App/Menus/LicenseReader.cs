/*
 * Reads a license from a hardware dongle and checks it for the calling user. Each step runs in
 * order on one device handle: find, log on, check the soft ID, read the length tag and the
 * encrypted block, decrypt it with a key built from the hardware ID, verify its hash, parse the
 * date, read the user block, then log off. The first step that fails returns an ArticleInfo whose
 * Link holds a one-letter code, often with the device status appended, such as "L3". On success
 * Link stays empty and the other fields carry the license data.
 */
using System;
using System.Text;
using System.Security.Cryptography;
namespace App.Menus
{
    class LicenseReader
    {
        /// <summary>
        /// Turns a key into a 24-character TripleDES key by padding it on the left with '0'. If
        /// TripleDES.IsWeakKey rejects the padded bytes, it uses key + "q" + reversed key instead,
        /// cut to 24 characters or left-padded. For example, "12345" becomes "12345q54321" (11
        /// characters), then 13 zeros are added in front.
        /// </summary>
        internal static String NormalizeKey(String key)
        {
            if (TripleDES.IsWeakKey(TorlevikApi.Api.StringToBytes(key.PadLeft(24, '0'))))
            {
                String normalized = key + "q" + TorlevikApi.Api.ReverseString(key);
                if (normalized.Length > 24)
                    normalized = normalized.Substring(0, 24);
                else
                    normalized = normalized.PadLeft(24, '0');
                return normalized;
            }
            else
                return key.PadLeft(24, '0');
        }
        internal static ArticleInfo ReadLicense(String userName)
        {
            // Title and Category are not set here, so every failure return leaves them at their
            // default values.
            ArticleInfo result = default(ArticleInfo);
            result.Link = "";
            result.Published = new DateTime(1900, 1, 1);
            result.Author = "";
            result.Publisher = "";
            result.Summary = "";
            Int64 handle = 1, hardwareId;
            UInt32 count, status;
            hardwareId = 0;
            count = 1;
            // Only the first device found is used. Its hardware ID is used later as the decryption
            // key, as part of the hashed text and as Title.
            status = UniKeyDeviceApi.FindDevice(ref handle, ref hardwareId, ref count);
            if (status != 0)
            {
                result.Link = "F" + Convert.ToString(status);
                return result;
            }
            UInt16 password1, password2;
            password1 = 59608;
            password2 = 16770;
            status = UniKeyDeviceApi.UserLogon(ref handle, ref password1, ref password2);
            if (status != 0)
            {
                result.Link = "L" + Convert.ToString(status);
                return result;
            }
            UInt32 softId = 0;
            status = UniKeyDeviceApi.ReadSoftId(ref handle, ref softId);
            if (status != 0)
            {
                result.Link = "S" + Convert.ToString(status);
                return result;
            }
            if (softId != 397415)
            {
                result.Link = "H";
                return result;
            }
            UInt32 updateTag = 0;
            status = UniKeyDeviceApi.ReadUpdateTag(ref handle, ref updateTag);
            if (status != 0)
            {
                result.Link = "T" + Convert.ToString(status);
                return result;
            }
            // The update tag gives the number of bytes to read from address 1000. Convert.ToUInt16
            // throws if the tag is above 65535.
            Byte[] buffer = new byte[updateTag];
            UInt16 address, length;
            address = 1000;
            length = Convert.ToUInt16(updateTag);
            status = UniKeyDeviceApi.ReadMemory(ref handle, ref address, ref length, buffer);
            if (status != 0)
            {
                result.Link = "R" + Convert.ToString(status);
                return result;
            }
            // Trailing NUL bytes from the fixed-size buffer are removed before the text is decoded
            // and decrypted.
            string payload = Encoding.Default.GetString(buffer).Replace("\0", "");
            if (TorlevikApi.Api.DecodeFrom64(payload) == "")
            {
                result.Link = "B";
                return result;
            }
            // SecurityKey is shared static state. It must be set just before Decrypt and cleared
            // right after, so no other caller can use this key.
            TorlevikCryptorEngine.CryptorEngine.SecurityKey = LicenseReader.NormalizeKey(Convert.ToString(hardwareId));
            payload = TorlevikCryptorEngine.CryptorEngine.Decrypt(payload, false);
            TorlevikCryptorEngine.CryptorEngine.SecurityKey = "";
            // The signed text is rebuilt from "<D>" through the closing "</ED>", so the hash
            // covers every tag between them. The hash input is the hardware ID, then this text,
            // then a fixed suffix. It must match the <SIGN> value.
            string signedBlock = "<D>" + TorlevikApi.Api.StrExtract(payload, "<D>", "</ED>") + "</ED>";
            string signature = TorlevikApi.Api.StrExtract(payload, "<SIGN>", "</SIGN>");
            if (signature != TorlevikApi.Api.Xsha1(Convert.ToString(hardwareId) + signedBlock + "SIGNATURE_SALT_PLACEHOLDER"))
            {
                result.Link = "X";
                return result;
            }
            DateTime expiry;
            try
            {
                // The date must be exactly yyyy-MM-dd in invariant culture, such as "2030-01-31".
                // The date is not compared with today here; it is returned in Published.
                expiry = DateTime.ParseExact(TorlevikApi.Api.StrExtract(payload, "<ED>", "</ED>"), "yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            }
            catch
            {
                result.Link = "E";
                return result;
            }
            buffer = new byte[250];
            address = 500;
            length = 250;
            status = UniKeyDeviceApi.ReadMemory(ref handle, ref address, ref length, buffer);
            if (status != 0)
            {
                result.Link = "Q" + Convert.ToString(status);
                return result;
            }
            // The second 250-byte block at address 500 holds the text that is searched for blocked
            // user names.
            string blockedUsers = Encoding.Default.GetString(buffer).Replace("\0", "");
            if (userName != null)
                if (blockedUsers.IndexOf(userName.PadRight(50)) > -1)
                {
                    // The logoff status is ignored here, so "V" is returned whatever the status
                    // is.
                    UInt32 logoffStatus = UniKeyDeviceApi.Logoff(ref handle);
                    result.Link = "V";
                    return result;
                }
            status = UniKeyDeviceApi.Logoff(ref handle);
            if (status != 0)
            {
                result.Link = "G" + Convert.ToString(status);
                return result;
            }
            result.Title = Convert.ToString(hardwareId);
            result.Author = TorlevikApi.Api.StrExtract(payload, "<D>", "</D>");
            result.Publisher = TorlevikApi.Api.StrExtract(payload, "<EX>", "</EX>");
            result.Category = TorlevikApi.Api.StrExtract(payload, "<MT>", "</MT>");
            result.Summary = TorlevikApi.Api.StrExtract(payload, "<W>", "</W>");
            result.Published = expiry;
            return result;
        }
    }
}
