/*
 * Obtains, saves and checks a signed licence for the current user, site and application.
 * ValidateLicence splits a licence text into tagged fields, recomputes the signature over them
 * with Api.Xsha1 and, if an expiry is present, decodes it with DecodeExpiry and compares it with a
 * given date. RequestCertificate asks a web service for a certificate, checks it with
 * ValidateLicence and stores it; WriteLicenceRequest writes an encrypted request file instead;
 * CheckLicenceFile re-validates the stored file. All three use BuildLicenceFileName for the file
 * name, so they agree on it. CurrentStep is shared state that ValidateLicence updates as it goes,
 * so callers can report the stage that failed.
 */
using System;
using TorlevikUi;
using Wait = TorlevikUi.Wait;
using TorlevikApi;
using System.IO;
using TorlevikCryptorEngine;

namespace App.Menus
{

    static class LicenceChecker
    {

        /// <summary>
        /// Stage reached by the last ValidateLicence call; callers append it, translated, to
        /// failure messages.
        /// </summary>
        internal static string CurrentStep = StringTable.Lookup(193148);
        /// <summary>
        /// Both are set by every ValidateLicence call, even one that then fails.
        /// </summary>
        internal static string LicenceUser = null;
        internal static string LicenceSerial = null;

        /// <summary>
        /// Parallel lookup tables for Translate: entry i of TranslationKeys is replaced by entry i
        /// of the language array chosen, so all four arrays must keep the same length (41) and the
        /// same order.
        /// </summary>
        private static readonly int[] TranslationKeys =
        {
            193385, 193449, 193525, 193585, 52054, 52135, 51935, 52192, 193641, 193715,
            193724, 193894, 193944, 194114, 194280, 194382, 194444, 194684, 194945, 195055,
            195151, 195249, 195349, 195425, 195629, 195853, 195953, 196017, 193148, 193314,
            193354, 196350, 189855, 196506, 196542, 196566, 196740, 196916, 197042, 197234,
            80330
        };

        private static readonly int[] FrenchTexts =
        {
            193410, 193486, 193552, 193610, 52104, 52167, 52015, 52262, 193674, 2540,
            193799, 193915, 194019, 194187, 194333, 194411, 194557, 194805, 195002, 195100,
            195196, 195304, 195386, 195530, 195742, 195898, 195982, 196151, 196297, 196318,
            196337, 196439, 84346, 196523, 196551, 196655, 196827, 196979, 197137, 197287,
            11648
        };

        private static readonly int[] EnglishTexts =
        {
            193385, 197332, 197383, 197418, 52081, 52152, 51974, 52225, 197449, 197480,
            197499, 193894, 197578, 197667, 197750, 197791, 197824, 197929, 198044, 198085,
            198126, 198191, 198252, 198291, 198392, 198503, 198550, 198579, 198735, 198752,
            198773, 198792, 189868, 198861, 198874, 198891, 198976, 199073, 199134, 199227,
            80341
        };

        private static readonly int[] SpanishTexts =
        {
            199270, 199309, 199344, 199373, 52081, 199404, 199419, 199460, 199495, 199538,
            199553, 199622, 199651, 199754, 199851, 199914, 199953, 200085, 200229, 200278,
            200331, 200384, 200441, 200478, 200575, 200684, 200739, 200776, 200924, 200941,
            200962, 200983, 201064, 198861, 201087, 201102, 201189, 201290, 201359, 201472,
            201521
        };

        /// <summary>
        /// Reverses a character shift: for 1-based position i, the output code is the input code
        /// minus i minus the code of the key character at the mirrored position Length - i. The key
        /// is padded with spaces to the input length. Example: for a 12-character input, i = 1
        /// reads key[11], a padding space (32), so an input code of 100 gives 100 - 1 - 32 = 67.
        /// Codes outside 2..254 are dropped, so the result can be shorter than the input.
        /// </summary>
        static private string DecodeExpiry(string encoded)
        {
            string result = "";
            string key = "";
            int i, code;

            if (key == "")
            {
                string[] parts = new string[10];

                parts[0] = Api.Chr(0x01);
                parts[1] = Api.Chr(0x02);
                parts[2] = Api.Chr(0x01);
                parts[3] = Api.Chr(0x00);
                parts[4] = Api.Chr(0x01);
                parts[5] = Api.Chr(0x02);
                parts[6] = Api.Chr(0x04);
                parts[7] = Api.Chr(0x00);
                parts[8] = Api.Chr(0x02);
                parts[9] = Api.Chr(0x01);

                key = string.Concat(parts);
            }

            // PadRight keeps the mirrored index inside the key; when the input is shorter than the
            // key it changes nothing, and only the first Length key characters are read.
            key = key.PadRight(encoded.Length);

            for (i = 1; i <= encoded.Length; i++)
            {
                code = Api.Asc(encoded[i - 1]) - i - Api.Asc(key[encoded.Length - i]);
                if (code > 1 && code < 255)
                {
                    result += Api.Chr(code);
                }

            }

            return result;
        }

        /// <summary>
        /// Returns true only if the signature matches and the expiry, when present, has not passed
        /// for date; the signature is checked before the expiry is decoded.
        /// </summary>
        internal static bool ValidateLicence(string licence, string model, DateTime date)
        {
            //Vérifie si le licensing est valide

            CurrentStep = StringTable.Lookup(193148);

            LicenceUser = Api.StrExtract(licence, StringTable.Lookup(193167), StringTable.Lookup(193184));
            LicenceSerial = Api.StrExtract(licence, StringTable.Lookup(193203), StringTable.Lookup(193222));
            string signature = Api.StrExtract(licence, StringTable.Lookup(193243), StringTable.Lookup(193254));
            string expiry = Api.StrExtract(licence, StringTable.Lookup(193267), StringTable.Lookup(193278));
            // The header field is rebuilt with its opening and closing markers, because the
            // signature is computed over the marked text and not over the bare value.
            string header = StringTable.Lookup(193291) + Api.StrExtract(licence, StringTable.Lookup(193291), StringTable.Lookup(193184)) + StringTable.Lookup(193184);

            // The signed text joins header, model, user and encoded expiry, so changing any of
            // them, or passing a different model, makes validation fail.
            if (signature.Length != 40 || Api.Xsha1(header + StringTable.Lookup(193300) + model + StringTable.Lookup(193305) + LicenceUser + StringTable.Lookup(19572) + expiry) != signature)
            {
                return false;
            }

            // An empty expiry field means the licence has no end date.
            if (expiry == "")
            {
                return true;
            }
            else
            {
                DateTime expiryDate = DateTime.Now;

                CurrentStep = StringTable.Lookup(193314);

                // A decoded string that does not match the expected format is a failed licence
                // rather than an exception for the caller.
                try
                {
                    expiryDate = DateTime.ParseExact(DecodeExpiry(expiry), StringTable.Lookup(193333), System.Globalization.DateTimeFormatInfo.InvariantInfo);
                }
                catch
                {
                    return false;
                }

                CurrentStep = StringTable.Lookup(193354);

                // The added day makes the expiry day inclusive: an expiry decoded as midnight
                // starting day D is accepted until midnight ending D.
                return (date <= expiryDate.AddDays(+1));
            }

        }

        /// <summary>
        /// Joins user, site and application with a separator, removes or replaces some characters,
        /// strips every character invalid in a file name, then appends a fixed suffix. Equal inputs
        /// always give the same name.
        /// </summary>
        internal static string BuildLicenceFileName(string user, string site, string application)
        {
            string name;

            name = user + StringTable.Lookup(18102) + site + StringTable.Lookup(18102) + application;
            name = name.Replace(StringTable.Lookup(193369), "");
            name = name.Replace(StringTable.Lookup(18317), StringTable.Lookup(18102));
            name = name.Replace(StringTable.Lookup(19308), StringTable.Lookup(18102));

            foreach (char invalid in System.IO.Path.GetInvalidFileNameChars())
            {
                name = name.Replace(invalid.ToString(), "");
            }

            return name + StringTable.Lookup(193372);

        }

        /// <summary>
        /// Returns the text unchanged when the language has no table or when the text matches no
        /// key; each key is looked up on every call in a linear scan.
        /// </summary>
        static private string Translate(string text)
        {
            int[] texts;

            if (Globals.Langue == ApiLangues.Francais)
            {
                texts = FrenchTexts;
            }
            else if (Globals.Langue == ApiLangues.Neerlandais)
            {
                // Neerlandais is served from the EnglishTexts table.
                texts = EnglishTexts;
            }
            else if (Globals.Langue == ApiLangues.Espagnol)
            {
                texts = SpanishTexts;
            }
            else
            {
                return text;
            }

            for (int i = 0; i < TranslationKeys.Length; i++)
            {
                if (text == StringTable.Lookup(TranslationKeys[i]))
                {
                    return StringTable.Lookup(texts[i]);
                }
            }

            return text;
        }

        /// <summary>
        /// Online flow: query the service for an identifier, send a signed, encrypted request,
        /// validate the returned certificate and save it. Each failure clears the wait window,
        /// shows a message and returns.
        /// </summary>
        internal static void RequestCertificate(object sender, EventArgs args)
        {

            //Module qui gère la demande de licence avec internet

            Torlevik.eu.torlevik.webservice.ServiceTorlevik service = new Torlevik.eu.torlevik.webservice.ServiceTorlevik();

            string answer = "";
            string model, databaseKey, certificate, request, path;

            Wait.WaitStatic.WaitWindow(Translate(StringTable.Lookup(194945)));

            try
            {
                // The service is sent user, site and application plus a hash of user and site
                // wrapped in fixed strings.
                answer = service.TestLicence(TorlevikUi.Globals.TorlevikNomUtil, TorlevikUi.Globals.TorlevikNomSite, TorlevikUi.Globals.TorlevikAppl.ToString(), TorlevikApi.Api.Xsha1(StringTable.Lookup(201540) + TorlevikUi.Globals.TorlevikNomUtil + StringTable.Lookup(36576) + TorlevikUi.Globals.TorlevikNomSite + StringTable.Lookup(201543)));
            }
            catch (Exception ex)
            {
                Wait.WaitStatic.WaitClear();
                TorlevikUi.Dialogs.Stop(StringTable.Lookup(201546) + ex.Message);
                return;
            }

            // The answer must start with one of two accepted three-character prefixes and have at
            // least 13 characters, so that the 10 characters after the prefix exist.
            if (answer.Length < 13 || (answer.Substring(0, 3) != StringTable.Lookup(201585) && answer.Substring(0, 3) != StringTable.Lookup(201592)))
            {
                Wait.WaitStatic.WaitClear();
                TorlevikUi.Dialogs.Stop(Translate(StringTable.Lookup(195055)));
                return;
            }

            answer = answer.Substring(3, 10);
            model = StringTable.Lookup(201599); //Génération modèle de licence 
            // The database key is a hash of the SQL server and database names, tying the licence
            // to that database.
            databaseKey = TorlevikApi.Api.Xsha1(TorlevikUi.Globals.SqlServer + StringTable.Lookup(18105) + TorlevikUi.Globals.DatabaseName);

            Wait.WaitStatic.WaitWindow(Translate(StringTable.Lookup(195151)));

            certificate = "";
            request = "";
            request = request + StringTable.Lookup(193291) + answer + StringTable.Lookup(201618);
            request = request + StringTable.Lookup(201629) + model + StringTable.Lookup(201646);
            request = request + StringTable.Lookup(193167) + databaseKey + StringTable.Lookup(193184);
            // The request signature covers model, database key and identifier; it is inserted with
            // the same signature tags that ValidateLicence reads.
            string signature = Api.Xsha1(StringTable.Lookup(201665) + model + StringTable.Lookup(201670) + databaseKey + StringTable.Lookup(36576) + answer + StringTable.Lookup(201543));
            request = request + StringTable.Lookup(193243) + signature + StringTable.Lookup(193254);

            // The encryption key is set only for the Encrypt call and reset to empty on both the
            // failure and success paths.
            CryptorEngine.SecurityKey = StringTable.Lookup(201675);

            try
            {
                certificate = service.GetCertif(CryptorEngine.Encrypt(request, false));
            }
            catch (Exception ex)
            {
                CryptorEngine.SecurityKey = "";
                Wait.WaitStatic.WaitClear();
                TorlevikUi.Dialogs.Stop(StringTable.Lookup(201724) + ex.Message);
                return;
            }
            CryptorEngine.SecurityKey = "";

            // A reply longer than four characters that does not start with the header marker is an
            // error text from the service and is shown, translated, to the user. Shorter replies
            // go straight to ValidateLicence.
            if (certificate.Length > 4)
            {
                if (certificate.Substring(0, 4) != StringTable.Lookup(193291))
                {
                    Wait.WaitStatic.WaitClear();
                    TorlevikUi.Dialogs.Stop(Translate(certificate));
                    return;
                }
            }

            // The same model string as the request is passed, since it is part of the signed text.
            if (!ValidateLicence(certificate, model, DateTime.Now))
            {
                Wait.WaitStatic.WaitClear();
                TorlevikUi.Dialogs.Stop(Translate(StringTable.Lookup(195249)) + StringTable.Lookup(18317) + Translate(CurrentStep) + StringTable.Lookup(19734));
                return;
            }

            string folder = StringTable.Lookup(201769);
            path = folder + BuildLicenceFileName(TorlevikUi.Globals.TorlevikNomUtil, TorlevikUi.Globals.TorlevikNomSite, TorlevikUi.Globals.TorlevikAppl.ToString());

            // If the folder is missing it is created and there is nothing to delete; otherwise an
            // older licence file is removed before the new one is written.
            if (!TorlevikApi.Api.DirectoryExists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            else if (TorlevikApi.Api.FileExists(path))
            {
                TorlevikApi.Api.FileDelete(path);
            }

            TorlevikApi.Api.StrToFile(certificate, path);

            Wait.WaitStatic.WaitClear();

            // Whether the file exists after the write decides between the success and failure
            // messages.
            if (TorlevikApi.Api.FileExists(path))
            {
                TorlevikApi.Api.Stop(string.Format(Translate(StringTable.Lookup(195425)), path));

            }
            else
            {
                TorlevikApi.Api.Stop(string.Format(Translate(StringTable.Lookup(195629)), path));
            }
        }

        /// <summary>
        /// Offline flow: writes an encrypted, signed request holding user, site, application,
        /// database key and model, for the licence to be issued elsewhere.
        /// </summary>
        internal static void WriteLicenceRequest(object sender, EventArgs args)
        {
            string model, databaseKey, request;

            string folder = StringTable.Lookup(201769);
            if (!TorlevikApi.Api.DirectoryExists(folder)) Directory.CreateDirectory(folder);

            model = StringTable.Lookup(201599); //Génération modèle de licence 

            databaseKey = Api.Xsha1(Globals.SqlServer + StringTable.Lookup(18105) + Globals.DatabaseName);
            request = "";
            request = request + StringTable.Lookup(201804) + Globals.TorlevikNomUtil + StringTable.Lookup(201815);
            request = request + StringTable.Lookup(201828) + Globals.TorlevikNomSite + StringTable.Lookup(201841);
            request = request + StringTable.Lookup(201856) + Globals.TorlevikAppl.ToString() + StringTable.Lookup(201869);
            request = request + StringTable.Lookup(193167) + databaseKey + StringTable.Lookup(193184);
            request = request + StringTable.Lookup(201629) + model + StringTable.Lookup(201646);
            // The signature is computed over all the request text built so far, wrapped in two
            // fixed strings, so it must be appended last.
            request = request + StringTable.Lookup(193243) + Api.Xsha1(StringTable.Lookup(201543) + request + StringTable.Lookup(201884)) + StringTable.Lookup(193254);

            CryptorEngine.SecurityKey = StringTable.Lookup(201675);
            // The request file sits in the GlobalSettings.Theme folder, named like the licence
            // file but with a forced extension.
            string file = GlobalSettings.Theme + BuildLicenceFileName(Globals.TorlevikNomUtil, Globals.TorlevikNomSite, Globals.TorlevikAppl.ToString());
            file = TorlevikApi.Api.ForceExt(file, StringTable.Lookup(201895));

            System.OperatingSystem osInfo = System.Environment.OSVersion;
            string fileDest = file;

            // On OS major version 6 or later without administrator rights, the file is first
            // written to a temporary file and then moved with an elevation prompt.
            if (osInfo.Version.Major >= 6)
            {
                if (!TorlevikApi.Api.UacIsAdmin())
                {
                    fileDest = Api.TmpFilename();
                }
            }


            try
            {
                TorlevikApi.Api.StrToFile(CryptorEngine.Encrypt(request, false), fileDest);
            }
            catch (Exception ex)
            {
                CryptorEngine.SecurityKey = "";
                TorlevikApi.Api.WaitClear();
                TorlevikApi.Api.Stop(string.Format(StringTable.Lookup(201918) + ex.Message, fileDest));
                return;
            }
            CryptorEngine.SecurityKey = "";
            TorlevikApi.Api.WaitClear();

            // When the file was written directly there is no move, so only File.Exists decides the
            // message.
            bool mf = true;
            if (fileDest != file)
            {
                mf = Api.UacMoveFile(fileDest, file, Translate(StringTable.Lookup(194382)) + StringTable.Lookup(201991) + file + StringTable.Lookup(201996), Globals.Langue);
            }

            if (mf && File.Exists(file))
            {
                TorlevikApi.Api.Stop(string.Format(Translate(StringTable.Lookup(194444)), file));

            }
            else
            {
                TorlevikApi.Api.Stop(string.Format(Translate(StringTable.Lookup(194684)), file));
            }
        }

        /// <summary>
        /// Re-validates the stored licence file at the path RequestCertificate writes to, with the
        /// same model and the current time.
        /// </summary>
        internal static void CheckLicenceFile(object sender, EventArgs args)
        {
            string path = StringTable.Lookup(201769) + BuildLicenceFileName(TorlevikUi.Globals.TorlevikNomUtil, TorlevikUi.Globals.TorlevikNomSite, TorlevikUi.Globals.TorlevikAppl.ToString());

            if (!TorlevikApi.Api.FileExists(path))
            {
                // A missing file is reported in the primary language chosen by Iif_langue, with
                // the expected path.
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(19613), StringTable.Lookup(19646), StringTable.Lookup(19693)) + StringTable.Lookup(18317) + path + StringTable.Lookup(19734));
                return;
            }
            else
            {

                TorlevikApi.Api.WaitClear();
                if (ValidateLicence(TorlevikApi.Api.FileToStr(path), StringTable.Lookup(201599), DateTime.Now))
                {
                    TorlevikApi.Api.Stop(Translate(StringTable.Lookup(195853)));
                }
                else
                {
                    // Failures include the translated CurrentStep left by ValidateLicence.
                    TorlevikApi.Api.Stop(Translate(StringTable.Lookup(195953)) + StringTable.Lookup(18317) + Translate(CurrentStep) + StringTable.Lookup(19734));
                }
            }
        }


    }
}
