/*
 * Starts a Windows Forms app that finds missing referenced assemblies itself, in a folder set per
 * machine in an INI file beside the executable. Main attaches the resolve handler before main2
 * runs, so load failures for the form or its dependencies go through _EventHandler. The handler
 * matches the requested simple name against the executing assembly's references. For three
 * specific DLLs it first lets checkCopyDLL refresh the file from a local ".old" copy, then loads
 * the DLL from the configured folder. Resource or unreferenced assemblies are left to the runtime.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace App.Menus
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The handler is kept in a variable so the same delegate instance can be passed on to
            // the main form.
            ResolveEventHandler _ResolveEventHandler = new ResolveEventHandler(_EventHandler);
            AppDomain.CurrentDomain.AssemblyResolve += _ResolveEventHandler;

            // The protection check and form live in a separate method so the assemblies they
            // reference are loaded when main2 is compiled, which is after the handler above is
            // attached.
            main2(args, _ResolveEventHandler); 
        }

        static void main2(String[] args, ResolveEventHandler _ResolveEventHandler)
        {
            // When this check returns false the process ends without showing any window.
            if (!Localizer.ProgramProtection())
                return;

            Application.Run(new StarterMainForm(args, _ResolveEventHandler));
        }

        /// <summary>
        /// Only the first argument is shown; the box has an empty title and the method returns true
        /// only for Yes.
        /// </summary>
        static bool OpenMessageBox(string p1, string name, string p2)
        {
            DialogResult S = MessageBox.Show(p1, "", MessageBoxButtons.YesNo);

            return S == DialogResult.Yes;
        }

        /// <summary>
        /// Copies "&lt;name&gt;.old" from the current directory over the DLL in DLLPath when their
        /// file versions differ. For example, DLLName "Foo.dll" with current directory "C:\App"
        /// gives source "C:\App\Foo.old" and target DLLPath + "Foo.dll".
        /// </summary>
        static void checkCopyDLL(String DLLName, string DLLPath, bool alwaysCopy)
        {
            // An empty update folder turns the refresh off.
            if (DLLPath == "")
                return;

            string thispath = System.IO.Directory.GetCurrentDirectory();

            if (!thispath.Trim().EndsWith(@"\"))
                thispath = thispath + @"\";

            String filename = thispath + DLLName.Replace(@".dll", @".old");

            DLLName = DLLPath + DLLName;

            if (!System.IO.File.Exists(filename))
                return;

            System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(filename);
            String ver1 = myFileVersionInfo.FileVersion;
            String ver2 = "";

            // A missing target leaves ver2 empty, so the versions count as different and the copy
            // is offered.
            if (System.IO.File.Exists(DLLName))
            {
                myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(DLLName);
                ver2 = myFileVersionInfo.FileVersion;
            }

            if (ver1 == ver2)
                return;

            // The first letter of the UI language picks the prompt wording; for example, "vi"
            // becomes "V".
            string lang = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Substring(0, 1).ToUpper();
          
            // When alwaysCopy is set, the prompt is skipped and the copy goes ahead.
            bool openMessageBox = alwaysCopy;

            if (!alwaysCopy)
            {
                if (lang == "V")
                    openMessageBox = OpenMessageBox(String.Format("Cập Nhập File Cho {0}", DLLName) + "?", "", lang);
                else if (lang == "E")
                    openMessageBox = OpenMessageBox(String.Format("Do you want to update {0}", DLLName) + "?", "", lang);
                else if (lang == "C")
                    openMessageBox = OpenMessageBox(String.Format("要更新{0}", DLLName) + "?", "", lang);
                else
                    openMessageBox = OpenMessageBox(String.Format("Do you want to update {0}", DLLName) + "?", "", lang);
            }

            if (!openMessageBox)
                return;


            try
            {
                // Overwrite is allowed so that an existing DLL is replaced.
                System.IO.File.Copy(filename, DLLName, true);
            }
            catch (System.IO.IOException copyError)
            {               

                // Copy errors are reported but not rethrown, so resolution goes on with whatever
                // file is already in place.
                MessageBox.Show(copyError.Message + "\r\n" + String.Format("Copiar {0} em {1}", filename, DLLName));
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        

        static System.Reflection.Assembly _EventHandler(object sender, ResolveEventArgs eargs)
        {
            // Satellite resource requests return null, so the runtime treats them as not found
            // instead of searching the update folder.
            if (eargs.Name.Contains(".resources") || eargs.Name.EndsWith(".Resources"))
            {
                return null;
            }

            //PARSE ALL THE ASSEMBLIES REQUIRED

            SettingsStore MyIni5 = new SettingsStore(Application.StartupPath + @"\Mercator.ini");
            // The update folder is keyed by this machine's name, so each computer can point to its
            // own location.
            string path = MyIni5.IniReadValue("PATHUPDATE", System.Environment.MachineName).Trim();

            if (System.IO.File.Exists(Application.StartupPath + @"\Mercator.ini"))
            {
                if (path == "")
                    MessageBox.Show(string.Format("You computer name is {0}., You need to setup your path to update dll in {1}", System.Environment.MachineName, Application.StartupPath + @"\Mercator.ini"));
            }

            // CONFIRM_UPDATE defaults to YES; only "no" makes checkCopyDLL copy without asking.
            bool alwaysCopy = MyIni5.IniReadValue("CONFIRM_UPDATE", @"YES").Trim().ToLower() == @"no";
            

            if (path != "" && !path.EndsWith(@"\"))
                path = path + @"\";

            System.Reflection.Assembly MyAssembly, objExecutingAssemblies;
            String assmbPath = "";


            objExecutingAssemblies = System.Reflection.Assembly.GetExecutingAssembly();

            System.Reflection.AssemblyName[] referencedAssemblies = objExecutingAssemblies.GetReferencedAssemblies();
            foreach (System.Reflection.AssemblyName item in referencedAssemblies )
            {
                if (item.FullName.Substring(0, item.FullName.IndexOf(',')) == eargs.Name.Substring(0, eargs.Name.IndexOf(',')))
                {
                    if(eargs.Name.Substring(0, eargs.Name.IndexOf(',')).ToUpper() == ("LogicNP.FileView").ToUpper())
                        checkCopyDLL("LogicNP.FileView.dll", path, alwaysCopy);

                    if(eargs.Name.Substring(0, eargs.Name.IndexOf(',')).ToUpper() == ("TorlevikUi").ToUpper())
                        checkCopyDLL("TorlevikUi.dll", path, alwaysCopy);

                    if(eargs.Name.Substring(0, eargs.Name.IndexOf(',')).ToUpper() == ("TorlevikTunnel").ToUpper())
                        checkCopyDLL("TorlevikTunnel.dll", path, alwaysCopy);

                    assmbPath = path + eargs.Name.Substring(0, eargs.Name.IndexOf(',')) + @".dll";

                    break;
                }
            }


            if (assmbPath != "")
            {    //LOAD THE ASSEMBLY

                // A missing file only triggers a message; loading is still attempted below.
                if (!System.IO.File.Exists(assmbPath))
                {
                    MessageBox.Show("Assembly does not exist on " + assmbPath + "; please goto http://www.downloads.example to download it and put dll file in main directory(executable directory)");
                }
            }

            // Names that are not among this executable's references are not handled here, so other
            // handlers or the default failure apply.
            if (assmbPath == "")
                return null;

            MyAssembly = System.Reflection.Assembly.LoadFrom(assmbPath);
            return MyAssembly;
        }
    }
}
