using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using App.Menus;

namespace TorlevikApi
{
    /// <summary>The product's helper library: Visual FoxPro style string, path, file and data helpers.</summary>
    public static partial class Api
    {
        /// <summary>The language of the library's own messages.</summary>
        public static ApiLangues ApiLangue = ApiLangues.Francais;

        static readonly object identLock = new object();
        static string lastIdent = "";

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

        /// <summary>
        /// Reversible text scrambling with a key: each printable character c (32-126) becomes 32 + (k - c) mod 95,
        /// k being the matching key character, so that CryptStr(CryptStr(text, key), key) == text.
        /// Other characters are kept. The result has the text's length.
        /// </summary>
        public static string CryptStr(string text, string key)
        {
            if (string.IsNullOrEmpty(key))
                return text;
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c < 32 || c > 126)
                {
                    result.Append(c);
                    continue;
                }
                int k = key[i % key.Length] % 95;
                result.Append((char)(32 + ((k - (c - 32)) % 95 + 95) % 95));
            }
            return result.ToString();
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

        public static string Left(string text, int length)
        {
            if (length <= 0)
                return "";
            return length >= text.Length ? text : text.Substring(0, length);
        }

        public static string Right(string text, int length)
        {
            if (length <= 0)
                return "";
            return length >= text.Length ? text : text.Substring(text.Length - length);
        }

        /// <summary>As VFP AT: the 1-based position of the occurrence-th search in text, 0 when absent.</summary>
        public static int At(string search, string text, int occurrence)
        {
            int pos = -1;
            for (int i = 0; i < occurrence; i++)
            {
                pos = text.IndexOf(search, pos + 1, StringComparison.Ordinal);
                if (pos < 0)
                    return 0;
            }
            return pos + 1;
        }

        /// <summary>As VFP RAT: the 1-based position of the last search in text, 0 when absent.</summary>
        public static int RAt(string search, string text)
        {
            return text.LastIndexOf(search, StringComparison.Ordinal) + 1;
        }

        /// <summary>As VFP OCCURS: how many times search appears in text.</summary>
        public static int Occurs(string search, string text)
        {
            int count = 0;
            if (search.Length == 0)
                return 0;
            int pos = text.IndexOf(search, StringComparison.Ordinal);
            while (pos >= 0)
            {
                count++;
                pos = text.IndexOf(search, pos + search.Length, StringComparison.Ordinal);
            }
            return count;
        }

        public static string Replicate(string text, int times)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < times; i++)
                result.Append(text);
            return result.ToString();
        }

        public static string Space(int length)
        {
            return new string(' ', Math.Max(length, 0));
        }

        public static string Chr(int code)
        {
            return ((char)code).ToString();
        }

        public static int Asc(char c)
        {
            return c;
        }

        /// <summary>As VFP PROPER: each word with an upper-case first letter, the rest lower case.</summary>
        public static string Proper(string text)
        {
            char[] chars = text.ToLower().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (i == 0 || !char.IsLetterOrDigit(chars[i - 1]))
                    chars[i] = char.ToUpper(chars[i]);
            return new string(chars);
        }

        public static T Iif<T>(bool condition, T whenTrue, T whenFalse)
        {
            return condition ? whenTrue : whenFalse;
        }

        public static T Max<T>(T a, T b) where T : IComparable<T>
        {
            return a.CompareTo(b) >= 0 ? a : b;
        }

        public static T Min<T>(T a, T b) where T : IComparable<T>
        {
            return a.CompareTo(b) <= 0 ? a : b;
        }

        /// <summary>
        /// As VFP TRANSFORM(n, picture) for a numeric picture such as "999.99": the number with the picture's
        /// decimals, right-aligned to the picture's width.
        /// </summary>
        public static string Transform(double value, string picture)
        {
            int point = picture.IndexOf('.');
            int decimals = point < 0 ? 0 : picture.Length - point - 1;
            return value.ToString("F" + decimals, CultureInfo.CurrentCulture).PadLeft(picture.Length);
        }

        /// <summary>As VFP VAL on the leading digits: the integer the text starts with, 0 when none.</summary>
        public static int ValSafeInt(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            int end = 0;
            if (end < text.Length && (text[end] == '-' || text[end] == '+'))
                end++;
            while (end < text.Length && char.IsDigit(text[end]))
                end++;
            int result;
            return int.TryParse(text.Substring(0, end), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>The text made safe inside a Visual FoxPro "..." string: the double quote doubled.</summary>
        public static string UnquoteFox(string text)
        {
            return text.Replace("\"", "\"\"");
        }

        /// <summary>The text made safe inside a T-SQL '...' string: the single quote doubled.</summary>
        public static string UnquoteSql(string text)
        {
            return text.Replace("'", "''");
        }

        public static string GetGuid()
        {
            return Guid.NewGuid().ToString("N").ToUpper();
        }

        /// <summary>
        /// As VFP SYS(2015): a unique 10-character name, "_" followed by the date and time in base 36; two
        /// calls never return the same name.
        /// </summary>
        public static string Ident()
        {
            lock (identLock)
            {
                DateTime now = DateTime.Now;
                long value = (long)(now.Date - new DateTime(2000, 1, 1)).TotalDays * 86400000L + (long)now.TimeOfDay.TotalMilliseconds;
                string ident;
                do
                {
                    ident = "_" + ToBase36(value++).PadLeft(9, '0');
                }
                while (string.CompareOrdinal(ident, lastIdent) <= 0);
                lastIdent = ident;
                return ident;
            }
        }

        static string ToBase36(long value)
        {
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string result = "";
            do
            {
                result = digits[(int)(value % 36)] + result;
                value /= 36;
            }
            while (value > 0);
            return result;
        }

        public static string XencodeUrl(string text)
        {
            return Uri.EscapeDataString(text);
        }

        /// <summary>Fixed text number id of the library, in the language lang (a language code).</summary>
        public static string Iif_langue(string lang, int id)
        {
            string[] texts = Message(id);
            return Iif_langue(lang, texts[0], texts[1], texts[2]);
        }

        public static string Iif_langue(ApiLangues lang, int id)
        {
            string[] texts = Message(id);
            return Iif_langue(lang, texts[0], texts[1], texts[2]);
        }

        public static string Iif_langue(ApiLangues lang, IifLangueEnum message)
        {
            return Iif_langue(lang, (int)message);
        }

        /// <summary>
        /// The English, Dutch or French text for the language code lang (French for any other code), in the
        /// order of TorlevikUi._Divers.Iif_langue.
        /// </summary>
        public static string Iif_langue(string lang, string english, string dutch, string french)
        {
            return Iif_langue(LanguageOf(lang), english, dutch, french);
        }

        public static string Iif_langue(ApiLangues lang, string english, string dutch, string french)
        {
            if (lang == ApiLangues.Anglais)
                return english;
            if (lang == ApiLangues.Neerlandais)
                return dutch;
            return french;
        }

        /// <summary>The German, English, Dutch or French value for the language code lang (French by default).</summary>
        public static T Iif_langue<T>(string lang, T german, T english, T dutch, T french)
        {
            switch (LanguageOf(lang))
            {
                case ApiLangues.Deutsch: return german;
                case ApiLangues.Anglais: return english;
                case ApiLangues.Neerlandais: return dutch;
                default: return french;
            }
        }

        /// <summary>The language of a language code (StringTable 18203, 18200, 302) or of a language's name.</summary>
        static ApiLangues LanguageOf(string lang)
        {
            if (lang == StringTable.Lookup(18203) || lang == ApiLangues.Anglais.ToString())
                return ApiLangues.Anglais;
            if (lang == StringTable.Lookup(18200) || lang == ApiLangues.Neerlandais.ToString())
                return ApiLangues.Neerlandais;
            if (lang == StringTable.Lookup(302) || lang == ApiLangues.Deutsch.ToString())
                return ApiLangues.Deutsch;
            return ApiLangues.Francais;
        }

        /// <summary>The English, Dutch and French texts of fixed text number id.</summary>
        static string[] Message(int id)
        {
            switch (id)
            {
                case 1: return new[] { "Cancel", "Annuleren", "Annuler" };
                case 2: return new[] { "Yes", "Ja", "Oui" };
                case 3: return new[] { "No", "Nee", "Non" };
                case 4: return new[] { "Loading...", "Bezig met laden...", "Chargement en cours..." };
                case 5: return new[] { "Warning", "Opgelet", "Attention" };
                case 6: return new[] { "Processing, please wait...", "Bezig, even geduld...", "Traitement en cours, veuillez patienter..." };
                case 7: return new[] { "Nothing found.", "Geen gegevens gevonden.", "Aucun élément trouvé." };
                case 8: return new[] { "Discard the changes?", "Wijzigingen annuleren?", "Abandonner les modifications ?" };
                case 9: return new[] { "Save the changes?", "Wijzigingen opslaan?", "Enregistrer les modifications ?" };
                case 14: return new[] { "Processing completed.", "Verwerking voltooid.", "Traitement terminé." };
                case 50: return new[] { "Operation completed.", "Bewerking uitgevoerd.", "Opération effectuée." };
                default: throw new ArgumentOutOfRangeException("id", id, "No library text " + id);
            }
        }
    }
}
