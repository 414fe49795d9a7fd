using System;
using System.Security.Cryptography;
using System.Text;

namespace TorlevikCryptorEngine
{
    /// <summary>
    /// TripleDES (ECB, PKCS7) text encryption with the key held in SecurityKey (24 characters, or any text when
    /// useHashing asks for its MD5 hash as the key). The cipher text is base64.
    /// </summary>
    public static class CryptorEngine
    {
        public static string SecurityKey = "";

        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] data = Encoding.UTF8.GetBytes(toEncrypt);
            using (ICryptoTransform transform = CreateProvider(useHashing).CreateEncryptor())
            {
                byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(result, 0, result.Length);
            }
        }

        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] data = Convert.FromBase64String(cipherString);
            using (ICryptoTransform transform = CreateProvider(useHashing).CreateDecryptor())
            {
                byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                return Encoding.UTF8.GetString(result);
            }
        }

        static TripleDESCryptoServiceProvider CreateProvider(bool useHashing)
        {
            byte[] key;
            if (useHashing)
            {
                using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                    key = md5.ComputeHash(Encoding.UTF8.GetBytes(SecurityKey));
            }
            else
                key = Encoding.UTF8.GetBytes(SecurityKey);
            TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
            provider.Key = key;
            provider.Mode = CipherMode.ECB;
            provider.Padding = PaddingMode.PKCS7;
            return provider;
        }
    }
}
