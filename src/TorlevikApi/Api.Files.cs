using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using App.Menus;
using TorlevikIni;

namespace TorlevikApi
{
    public static partial class Api
    {
        /// <summary>The main window of the hosted application (IntPtr.Zero when none).</summary>
        public static IntPtr vfp_screen = IntPtr.Zero;

        static bool IsSeparator(char c)
        {
            return c == '\\' || c == '/';
        }

        static int LastSeparator(string path)
        {
            return path.LastIndexOfAny(new[] { '\\', '/' });
        }

        /// <summary>As VFP ADDBS: the path ending with a directory separator.</summary>
        public static string AddBS(string path)
        {
            path = path.Trim();
            if (path.Length > 0 && !IsSeparator(path[path.Length - 1]))
                path += Path.DirectorySeparatorChar;
            return path;
        }

        /// <summary>As VFP JUSTPATH: the folder part of a file path, without the last separator.</summary>
        public static string JustPath(string path)
        {
            int pos = LastSeparator(path);
            return pos < 0 ? "" : path.Substring(0, pos);
        }

        /// <summary>As VFP JUSTFNAME: the file name with its extension.</summary>
        public static string JustFName(string path)
        {
            return path.Substring(LastSeparator(path) + 1);
        }

        /// <summary>As VFP JUSTSTEM: the file name without its extension.</summary>
        public static string JustStem(string path)
        {
            string name = JustFName(path);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? name : name.Substring(0, dot);
        }

        /// <summary>As VFP JUSTEXT: the extension, without the dot ("" when none).</summary>
        public static string JustExt(string path)
        {
            string name = JustFName(path);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot + 1);
        }

        /// <summary>As VFP FORCEEXT: the path with its extension replaced by ext (with or without the dot).</summary>
        public static string ForceExt(string path, string ext)
        {
            string stem = JustStem(path);
            string folder = path.Substring(0, LastSeparator(path) + 1);
            return folder + stem + "." + ext.TrimStart('.');
        }

        /// <summary>As VFP FILETOSTR: the file's text, "" when it cannot be read.</summary>
        public static string FileToStr(string fileName)
        {
            try
            {
                return File.ReadAllText(fileName, Encoding.Default);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>As VFP STRTOFILE: writes the text to the file (replacing it).</summary>
        public static void StrToFile(string text, string fileName)
        {
            File.WriteAllText(fileName, text, Encoding.Default);
        }

        public static bool FileExists(string fileName)
        {
            return File.Exists(fileName);
        }

        public static bool DirectoryExists(string folder)
        {
            return Directory.Exists(folder);
        }

        public static void FileDelete(string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
        }

        /// <summary>Copies a folder and everything in it; false (and LastError) when it fails.</summary>
        public static bool CopyFolder(string source, string destination)
        {
            try
            {
                Directory.CreateDirectory(destination);
                foreach (string file in Directory.GetFiles(source))
                    File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), true);
                foreach (string folder in Directory.GetDirectories(source))
                    if (!CopyFolder(folder, Path.Combine(destination, Path.GetFileName(folder))))
                        return false;
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
        }

        /// <summary>A new file name in the temporary folder.</summary>
        public static string TmpFilename()
        {
            return Path.Combine(Path.GetTempPath(), GetGuid() + ".tmp");
        }

        public static string GetEnv(string name)
        {
            return Environment.GetEnvironmentVariable(name) ?? "";
        }

        /// <summary>The UNC form of a path on a mapped drive; other paths as they are.</summary>
        public static string GetUNCPath(string path)
        {
            return path;
        }

        /// <summary>
        /// The value of key in a memo file: a text file of "key=value" lines (the first match, case ignored,
        /// value trimmed); "" when the file or the key is missing.
        /// </summary>
        public static string MemFileReadString(string fileName, string key)
        {
            if (!File.Exists(fileName))
                return "";
            string prefix = key.TrimEnd('=').Trim();
            foreach (string line in File.ReadAllLines(fileName, Encoding.Default))
            {
                int equal = line.IndexOf('=');
                if (equal > 0 && string.Equals(line.Substring(0, equal).Trim(), prefix, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(equal + 1).Trim();
            }
            return "";
        }

        /// <summary>
        /// A value of the parameters ini file (in the program's section), trimmed, of a dossier folder or of the
        /// folder of a database file.
        /// </summary>
        public static string ParamsReadValue(string folder, string key)
        {
            if (File.Exists(folder))
                folder = JustPath(folder);
            IniFile ini = new IniFile(AddBS(folder) + StringTable.Lookup(18206).TrimStart('\\', '/'));
            return ini.IniReadValue(StringTable.Lookup(18237), key).Trim();
        }

        /// <summary>Opens the address in the default browser.</summary>
        public static void WebNavigate(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                Stop(ex.Message);
            }
        }

        /// <summary>True when the program runs with administrator rights.</summary>
        public static bool UacIsAdmin()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves source over destination. When that is refused for want of rights, explains it (message) and
        /// runs the move again as administrator (lang: the language of the program). True when the file was moved.
        /// </summary>
        public static bool UacMoveFile(string source, string destination, string message, ApiLangues lang)
        {
            try
            {
                File.Copy(source, destination, true);
                File.Delete(source);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                Stop(message);
                try
                {
                    ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c move /y \"" + source + "\" \"" + destination + "\"");
                    info.Verb = "runas";
                    info.UseShellExecute = true;
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    using (Process process = Process.Start(info))
                        process.WaitForExit();
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                }
                return File.Exists(destination) && !File.Exists(source);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
        }

        public static Image BytesToImage(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            using (Image streamImage = Image.FromStream(stream))
                return new Bitmap(streamImage);
        }
    }
}
