using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace App.Menus
{
    /// <summary>
    /// The starter's own helpers: language choice, per-user settings (the registry key that FolderBrowserForm also
    /// uses), the central multi-dossier settings, plug-in file names, and the start gate of Program.Main.
    /// </summary>
    internal static class Localizer
    {
        #region Fields

        private static Mutex programMutex;

        private static FileStream programLock;

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int flock(IntPtr fd, int operation);

        internal static readonly IDictionary<string, object[]> GlobalsParamsObjects = new Dictionary<string, object[]>();

        #endregion

        #region Start gate

        /// <summary>
        /// Refuses a second copy of the program on the same desktop: the first copy holds a named mutex of the
        /// session; a second copy tells the user and returns false.
        /// </summary>
        internal static bool ProgramProtection()
        {
            bool createdNew;
            Mutex mutex = new Mutex(true, "Local\\Torlevik.Starter." + Environment.UserName, out createdNew);
            if (createdNew && Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono's named mutexes do not reach other processes: there the desktop's lock file holds the place
                programLock = new FileStream(Path.Combine(Path.GetTempPath(), "Torlevik.Starter." + Environment.UserName + "."
                    + Environment.GetEnvironmentVariable("DISPLAY") + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                createdNew = flock(programLock.SafeFileHandle.DangerousGetHandle(), 6) == 0; // LOCK_EX | LOCK_NB
            }
            if (!createdNew)
            {
                mutex.Close();
                MessageBox.Show(Translate(GetLanguage(), "Torlevik is already running on this desktop.",
                    "Torlevik is al geopend op dit bureaublad.", "Torlevik est déjà ouvert sur ce bureau."),
                    "Torlevik", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            programMutex = mutex;
            return true;
        }

        internal static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }

        #endregion

        #region Language

        /// <summary>The language code of the user's Windows language: Dutch, English, German, or French (the default).</summary>
        internal static string GetLanguage()
        {
            switch (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "nl":
                    return StringTable.Lookup(18200);
                case "en":
                    return StringTable.Lookup(18203);
                case "de":
                    return StringTable.Lookup(302);
                default:
                    return StringTable.Lookup(299);
            }
        }

        /// <summary>
        /// Picks one of the three texts: English for the English code, Dutch for the Dutch code, else the French
        /// (designer) text. The order (EN, NL, FR) is that of _Divers.Iif_langue: StarterMainForm.EngineCallbacks.cs passes the texts that
        /// StarterMainForm.ApplyLanguage shows for the EN code, the NL code and by default.
        /// </summary>
        internal static string Translate(string lang, string english, string dutch, string french)
        {
            if (lang == StringTable.Lookup(18200))
                return dutch;
            if (lang == StringTable.Lookup(18203))
                return english;
            return Translate(lang, french);
        }

        /// <summary>
        /// Translates a French text into the given language. The starter ships no dictionary beyond its own three
        /// languages, so the French text stands.
        /// </summary>
        internal static string Translate(string lang, string text)
        {
            return text;
        }

        #endregion

        #region Settings

        private static string SettingsKey
        {
            get { return StringTable.Lookup(18108); }
        }

        /// <summary>Reads a setting of the current user ("" when absent).</summary>
        internal static string GetSetting(string key)
        {
            return GetSetting(key, false);
        }

        /// <summary>Reads a setting of the current user, or of the machine when <paramref name="machine"/> is true.</summary>
        internal static string GetSetting(string key, bool machine)
        {
            using (RegistryKey settings = (machine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(SettingsKey))
            {
                object value = settings == null ? null : settings.GetValue(key);
                return value == null ? "" : value.ToString();
            }
        }

        /// <summary>Stores a setting of the current user.</summary>
        internal static void SaveSetting(string key, string value)
        {
            using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                settings.SetValue(key, value);
            }
        }

        /// <summary>The screens' layout, stored beside a saved window placement so that it is reused on the same screens only.</summary>
        internal static string GetScreenLayout()
        {
            List<string> screens = new List<string>();
            foreach (Screen screen in Screen.AllScreens)
                screens.Add(screen.Bounds.X + "," + screen.Bounds.Y + "," + screen.Bounds.Width + "," + screen.Bounds.Height);
            return string.Join(";", screens.ToArray());
        }

        #endregion

        #region Central multi-dossier settings

        /// <summary>
        /// The code of the reference dossier, kept in the central database (read as UpdateDatabaseLocation reads it);
        /// "" while the settings name no central database yet (before CreateNewDatabase).
        /// </summary>
        internal static string LoadSearchText()
        {
            if (GetDatabaseName(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder), true) == "")
                return "";
            DataSet data = TorlevikApi.Api.Zselect(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder), StringTable.Lookup(160372));
            if (data == null || data.Tables[0].Rows.Count == 0)
                return "";
            return data.Tables[0].Rows[0][StringTable.Lookup(18759)].ToString().PadRight(10);
        }

        /// <summary>
        /// Reads the central database's licence row and version into GlobalSettings: Footer (edition), SortOrder
        /// (licence options), Header (the central database) and MaxItems (the version times 100); nothing while the
        /// settings name no central database yet (before CreateNewDatabase).
        /// </summary>
        internal static void ApplyStoredSettings()
        {
            GlobalSettings.Header = GetDatabaseName(GlobalSettings.Theme);
            if (GlobalSettings.Header == "")
                return;
            DataSet licence = TorlevikApi.Api.Zselect(GlobalSettings.Theme, StringTable.Lookup(722169));
            if (licence != null && licence.Tables[0].Rows.Count != 0)
            {
                TorlevikApi.Api.TrimEndDataTable(licence.Tables[0]);
                GlobalSettings.Footer = licence.Tables[0].Rows[0][StringTable.Lookup(89224)].ToString();
                GlobalSettings.SortOrder = licence.Tables[0].Rows[0][StringTable.Lookup(89269)].ToString();
            }
            DataSet version = TorlevikApi.Api.Zselect(GlobalSettings.Theme, StringTable.Lookup(175473));
            decimal number;
            if (version != null && version.Tables[0].Rows.Count != 0
                && decimal.TryParse(version.Tables[0].Rows[0][StringTable.Lookup(175574)].ToString().Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                GlobalSettings.MaxItems = (int)Math.Round(number * 100);
        }

        /// <summary>
        /// The SQL database of a dossier, as its ini names it (folder + 19365, for a DBF dossier the folder of the
        /// file given): a name that starts with the Torlevik prefix (97109), as SchemaUpgrader writes it; "" when
        /// the dossier has none.
        /// </summary>
        internal static string GetDatabaseName(string path, bool isSql)
        {
            string folder = TorlevikApi.Api.AddBS(isSql ? path.Trim() : TorlevikApi.Api.JustPath(path.Trim()));
            string value = new SettingsStore(folder + StringTable.Lookup(19365).TrimStart('\\', '/')).IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(19404)).Trim();
            return value.StartsWith(StringTable.Lookup(97109)) ? value : "";
        }

        internal static string GetDatabaseName(string path)
        {
            return GetDatabaseName(path, GlobalSettings.IsInitialized);
        }

        /// <summary>Checks that the site name matches the site identification (case and spaces aside).</summary>
        internal static bool IsValidName(string siteName, string identification)
        {
            return string.Equals(siteName.Replace(" ", ""), identification.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Dossier commands

        /// <summary>
        /// Closes the open dossier and opens <paramref name="dossier"/>, where <paramref name="commands"/> run once
        /// logged in; <paramref name="commandsBack"/> wait for the return to the reference dossier.
        /// </summary>
        internal static void RunCommandsInDossier(string dossier, string[] commands, string[] commandsBack)
        {
            GlobalSettings.PendingDossier = dossier;
            GlobalSettings.PendingCommands = commands;
            GlobalSettings.CommandsOnReturn = commandsBack;
            GlobalSettings.ItemHost.MajuroCloseDossier();
        }

        /// <summary>Runs the pending commands in the dossier just opened.</summary>
        internal static void RaiseStartupAction(string[] commands)
        {
            foreach (string command in commands)
                GlobalSettings.ItemHost.AppInfo.RouteMessage(command);
        }

        /// <summary>Closes the windows the dossier opened; false when one of them stays open.</summary>
        internal static bool CloseAllForms()
        {
            foreach (Form form in GlobalSettings.ItemHost.OwnedForms)
                form.Close();
            return GlobalSettings.ItemHost.OwnedForms.Length == 0;
        }

        #endregion

        #region Plug-in files

        /// <summary>The full path of a plug-in file stored relative to the program's folder.</summary>
        internal static string GetFullPath(string fileName)
        {
            return Path.IsPathRooted(fileName) ? fileName : Path.Combine(Application.StartupPath, fileName);
        }

        /// <summary>The name under which a plug-in file is stored: relative to the program's folder when it lies there.</summary>
        internal static string GetAssemblyName(string fileName)
        {
            string folder = TorlevikApi.Api.AddBS(Application.StartupPath);
            return fileName.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? fileName.Substring(folder.Length) : fileName;
        }

        #endregion

        #region Messages

        internal static void ShowMessage(string title, string text)
        {
            MessageBox.Show(GlobalSettings.ItemHost, text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        internal static Image GetIconImage(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Question:
                    return SystemIcons.Question.ToBitmap();
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.Error:
                    return SystemIcons.Error.ToBitmap();
                default:
                    return SystemIcons.Information.ToBitmap();
            }
        }

        #endregion
    }
}
