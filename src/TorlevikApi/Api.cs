using System;
using System.Security.Cryptography;
using System.Text;

namespace TorlevikApi
{
    /// <summary>The product's helper library: Visual FoxPro style string, path, file and data helpers.</summary>
    public static partial class Api
    {
        public static byte[] StringToBytes(string text)
        {
            return Encoding.Default.GetBytes(text);
        }

        public static string ReverseString(string text)
        {
            char[] chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>The text encoded in base64, or "" when it is not base64.</summary>
        public static string DecodeFrom64(string encoded)
        {
            try
            {
                return Encoding.Default.GetString(Convert.FromBase64String(encoded));
            }
            catch (FormatException)
            {
                return "";
            }
        }

        /// <summary>SHA-1 of the text (UTF-8) as 40 upper-case hex digits.</summary>
        public static string Xsha1(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        public static string StrExtract(string text, string begin)
        {
            return StrExtract(text, begin, "", 1);
        }

        public static string StrExtract(string text, string begin, string end)
        {
            return StrExtract(text, begin, end, 1);
        }

        /// <summary>
        /// As VFP STREXTRACT: the text between the occurrence-th begin delimiter and the next end delimiter
        /// after it; "" when either is not found. An empty begin starts at the beginning, an empty end runs to
        /// the end of the text.
        /// </summary>
        public static string StrExtract(string text, string begin, string end, int occurrence)
        {
            if (text == null || occurrence < 1)
                return "";
            int start = 0;
            if (begin.Length > 0)
            {
                int pos = -1;
                for (int i = 0; i < occurrence; i++)
                {
                    pos = text.IndexOf(begin, pos + 1, StringComparison.Ordinal);
                    if (pos < 0)
                        return "";
                }
                start = pos + begin.Length;
            }
            if (end.Length == 0)
                return text.Substring(start);
            int stop = text.IndexOf(end, start, StringComparison.Ordinal);
            if (stop < 0)
                return "";
            return text.Substring(start, stop - start);
        }
    }
}
