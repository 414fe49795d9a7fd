using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Menus;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro.ColorTables;
using TorlevikApi;

namespace TorlevikUi
{
    /// <summary>Miscellaneous helpers of the library.</summary>
    public static class _Divers
    {
        /// <summary>The text for the language: (English, Dutch, French); French for any other language.</summary>
        public static string Iif_langue(string lang, string english, string dutch, string french)
        {
            if (lang == "En" || lang == "Anglais" || lang == StringTable.Lookup(18203))
                return english;
            if (lang == "Nl" || lang == "Neerlandais" || lang == StringTable.Lookup(18200))
                return dutch;
            return french;
        }

        public static string Iif_langue(ApiLangues lang, string english, string dutch, string french)
        {
            return Iif_langue(lang.ToString(), english, dutch, french);
        }

        /// <summary>The text for the language among (German, English, Dutch, French); French for any other language.</summary>
        public static string Iif_langue(ApiLangues lang, string german, string english, string dutch, string french)
        {
            string name = lang.ToString();
            if (name == "Deutsch" || name == "De" || name == StringTable.Lookup(302))
                return german;
            return Iif_langue(name, english, dutch, french);
        }

        /// <summary>An image embedded in the program, by name; a blank 16 x 16 image when there is none.</summary>
        public static Image ImageFromResource(string name)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            if (!string.IsNullOrEmpty(name))
            {
                foreach (string resource in assembly.GetManifestResourceNames())
                {
                    string stem = Path.GetFileNameWithoutExtension(resource);
                    if (stem.EndsWith("." + name, StringComparison.OrdinalIgnoreCase) || stem.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        using (Stream stream = assembly.GetManifestResourceStream(resource))
                            return new Bitmap(Image.FromStream(stream));
                    }
                }
            }
            return new Bitmap(16, 16);
        }

        public static Image GetSystemImageQuestion()
        {
            return SystemIcons.Question.ToBitmap();
        }

        /// <summary>Whether the licence of the dossier includes this module.</summary>
        public static bool IsModuleAruba(string module)
        {
            return !string.IsNullOrEmpty(module) && Globals.TorlevikOptions.Contains(module);
        }

        public static bool IsCrmForUser()
        {
            DataRow user = Globals.CurrentUser;
            return user != null && user.Table.Columns.Contains("CRM") && Convert.ToBoolean(user["CRM"]);
        }

        /// <summary>The current user may run a mass update: someone is logged in and confirms.</summary>
        public static bool CheckAccess()
        {
            return Globals.CurrentUser != null
                && Dialogs.AnswerYesNo(Iif_langue(Globals.Langue, "Run this update on the dossier?", "Deze bijwerking op het dossier uitvoeren?", "Lancer cette mise à jour sur le dossier ?"));
        }

        /// <summary>Brings the control with a wrong value to the user's attention.</summary>
        public static void FocusError(Control control)
        {
            control.BackColor = Color.MistyRose;
            control.Focus();
            TextBoxBase box = control as TextBoxBase;
            if (box != null)
                box.SelectAll();
        }

        /// <summary>Closes the open screens (all forms but the main window); false when one refuses.</summary>
        public static bool CloseAllForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
            {
                if (!(form is Interfaces.IStarterMainForm))
                    forms.Add(form);
            }
            for (int i = forms.Count - 1; i >= 0; i--)
            {
                forms[i].Close();
                if (!forms[i].IsDisposed && forms[i].Visible)
                    return false;
            }
            return true;
        }

        public static void ForceRestart()
        {
            Application.Restart();
        }

        public static MetroColorGeneratorParameters MetroColorGeneratorParameterByName(string name)
        {
            foreach (MetroColorGeneratorParameters parameters in MetroColorGeneratorParameters.GetAllPredefinedThemes())
            {
                if (parameters.ThemeName == name)
                    return parameters;
            }
            return MetroColorGeneratorParameters.GetAllPredefinedThemes()[0];
        }

        public static void ChangeStyle(string style)
        {
            Globals.Style = style;
            foreach (Form form in Application.OpenForms)
                form.Invalidate(true);
        }

        /// <summary>The DotNetBar shortcut of a key name such as "F5" or "CtrlS"; None when there is no such key.</summary>
        public static eShortcut ToShortcut(string name)
        {
            eShortcut shortcut;
            if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), true, out shortcut))
                return shortcut;
            return eShortcut.None;
        }

        /// <summary>An instance of a class of a plug-in DLL; null when the DLL or the class is not there.</summary>
        public static object InstanciateObjectWithReflection(string dllPath, string typeName)
        {
            if (!File.Exists(dllPath))
                return null;
            try
            {
                return Assembly.LoadFrom(dllPath).CreateInstance(typeName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void ChangeForeColor(Control control)
        {
            control.ForeColor = Color.FromArgb(21, 66, 139);
        }

        public static void AddNewPayTermToGlobals(TorlevikPayTerm.PayTerm payTerm)
        {
            Globals.PayTerm = payTerm;
        }

        /// <summary>Shows a table in a read-only grid.</summary>
        public static void ViewData(DataTable table, bool modal, string title)
        {
            Form form = new Form();
            form.Text = title;
            form.Size = new Size(800, 500);
            form.StartPosition = FormStartPosition.CenterScreen;
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.DataSource = table;
            form.Controls.Add(grid);
            if (modal)
            {
                using (form)
                    form.ShowDialog(Globals.iw);
            }
            else
                form.Show(Globals.iw);
        }

        /// <summary>The licence certificate is renewed only by the licence web service, which is not reached here.</summary>
        public static string UpdateShieldCertif()
        {
            return Iif_langue(Globals.Langue, "The certificate could not be updated.", "Het certificaat kon niet worden bijgewerkt.", "Le certificat n'a pas pu être mis à jour.");
        }

        /// <summary>The name and version of each library of the program.</summary>
        public static DataTable MajuroVersionsInfo()
        {
            DataTable table = new DataTable();
            table.Columns.Add(StringTable.Lookup(205031), typeof(string));
            table.Columns.Add(StringTable.Lookup(157594), typeof(string));
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            table.Rows.Add(name.Name, name.Version.ToString());
            table.Rows.Add("TorlevikUi", Globals.TorlevikVersion.ToString());
            return table;
        }

        /// <summary>Receives data sent to this workstation by another one (IExchangeEmit); nothing is waiting here.</summary>
        public static void ExchangeReceive()
        {
            Dialogs.Info(Iif_langue(Globals.Langue, "Nothing to receive.", "Niets te ontvangen.", "Rien à recevoir."));
        }

        /// <summary>Tells the user when the dossier's database was made by a newer version of the program.</summary>
        public static void CheckIfUpdateNeeded(string version)
        {
            int needed;
            if (int.TryParse(version.Trim(), out needed) && needed > Globals.TorlevikVersion)
                Dialogs.Info(Iif_langue(Globals.Langue, "Please update the program to version ", "Werk het programma bij naar versie ", "Veuillez mettre le programme à jour en version ") + needed);
        }

        public static string ApplyFiduVersionToVersion(string keys)
        {
            return keys;
        }
    }
}
