using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TorlevikUi
{
    public enum GlyphFontsEnum { Glyph40 }

    /// <summary>The engine objects that the ERP engine (TorlevikUi.Main) sets up when a dossier opens.</summary>
    public static partial class Globals
    {
        public static Main Main;
        public static TorlevikVirtualUI.VirtualUI VirtualUI;
        public static TorlevikPayTerm.PayTerm PayTerm;
        public static object ExternalGen;
        public static BillingEngine EngineBillingV;
        public static BillingEngine EngineBillingA;
        public static BillingEngine EngineCpta;
        public static CrmEngine EngineCrm;
        public static JobsEngine MainJobs;
        public static ResourcesEngine MainResources = new ResourcesEngine();
        public static FidelConnectorEngine FidelConnector;
        public static BalanceDevice Balance;

        /// <summary>A column of a document table: its SQL collation.</summary>
        public class EngineField
        {
            public string Collation = "";
        }

        /// <summary>The description of the document tables of one engine (sales, purchases, accounting).</summary>
        public class BillingEngine
        {
            public Dictionary<string, EngineField> FieldListPieds = new Dictionary<string, EngineField>();
            public Dictionary<string, EngineField> FieldListLignes = new Dictionary<string, EngineField>();
            public string ReqSqlInsertPieds = "";
            public object LastBillingForPrint;
        }

        public class CrmEngine
        {
            public readonly Timer Timer = new Timer();

            public void EnableTimer(bool enabled)
            {
                Timer.Enabled = enabled;
            }
        }

        /// <summary>The dossier's scheduled jobs (the engine's jobs module).</summary>
        public class JobsEngine
        {
            public string CreateMjobsId()
            {
                Globals.JobsId = Guid.NewGuid().ToString("N");
                return Globals.JobsId;
            }

            public void CreateManifest()
            {
                Dialogs.Info("Jobs: manifest");
            }

            public void RunJobsAuto()
            {
            }

            public void RunJobsManual()
            {
                Dialogs.Info("Jobs: run");
            }

            public void ShowJobsEditorForm(string file, bool readOnly, bool modal)
            {
                Dialogs.Info("Jobs editor: " + file);
            }
        }

        /// <summary>The resources embedded in the program: XML data sets and binary files.</summary>
        public class ResourcesEngine
        {
            static Stream Open(string name)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                foreach (string resource in assembly.GetManifestResourceNames())
                {
                    if (resource == name || resource.EndsWith("." + name, StringComparison.OrdinalIgnoreCase))
                        return assembly.GetManifestResourceStream(resource);
                }
                throw new FileNotFoundException("Embedded resource not found: " + name);
            }

            public DataSet XmlToDataSet(string name)
            {
                DataSet dataSet = new DataSet();
                using (Stream stream = Open(name))
                    dataSet.ReadXml(stream);
                return dataSet;
            }

            /// <summary>Copies an embedded resource to a file; the exception when it fails, else null.</summary>
            public Exception CreateBinaryFile(string name, string path)
            {
                try
                {
                    using (Stream stream = Open(name))
                    using (FileStream file = File.Create(path))
                        stream.CopyTo(file);
                    return null;
                }
                catch (Exception e)
                {
                    return e;
                }
            }

            public Image DrawGlyph(char glyph, GlyphFontsEnum font, Color color, Size size, int padding)
            {
                Bitmap bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
                using (Graphics graphics = Graphics.FromImage(bitmap))
                using (Font drawFont = new Font(FontFamily.GenericSansSerif, Math.Max(1, size.Height - 2 * padding), GraphicsUnit.Pixel))
                using (Brush brush = new SolidBrush(color))
                    graphics.DrawString(glyph.ToString(), drawFont, brush, padding, padding);
                return bitmap;
            }
        }

        /// <summary>The loyalty-card server link; none is configured here, so it never connects.</summary>
        public class FidelConnectorEngine
        {
            public string GetClientVersion()
            {
                return "";
            }

            public bool ConnectToServer(string server, string key)
            {
                return false;
            }

            public void ReleaseFidelConnector()
            {
                Globals.FidelConnector = null;
            }
        }

        /// <summary>A weighing scale; none is attached.</summary>
        public class BalanceDevice
        {
            public bool Test()
            {
                return false;
            }
        }

        /// <summary>A key of the engine bound to a command.</summary>
        public class FunctionKey
        {
            public EventHandler Handler;

            public void Exec()
            {
                if (Handler != null)
                    Handler(this, EventArgs.Empty);
            }
        }
    }
}
