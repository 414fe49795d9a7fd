using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TorlevikUi.MovableControls.Tools
{
    /// <summary>
    /// The editor of a plug-in's C# source: on OK the source is compiled; the form keeps the source (Value), a new
    /// Guid and the compiled assembly's bytes. Compile errors are shown and the form stays open.
    /// </summary>
    public class PropertyGridCsForm : _BaseClasses.BaseForm2007
    {
        public enum PropertyGridCsFormEnum { DndiMessage }

        readonly TextBox sourceBox = new TextBox();
        public string Guid = "";
        public byte[] CompiledAssembly;

        public PropertyGridCsForm(PropertyGridCsFormEnum kind)
        {
            Text = kind.ToString();
            ClientSize = new Size(760, 520);
            sourceBox.Multiline = true;
            sourceBox.ScrollBars = ScrollBars.Both;
            sourceBox.WordWrap = false;
            sourceBox.AcceptsTab = true;
            sourceBox.Font = new Font(FontFamily.GenericMonospace, 9f);
            sourceBox.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK" };
            ok.Click += delegate { if (Compile()) DialogResult = DialogResult.OK; };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(sourceBox);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        public string Value
        {
            get { return sourceBox.Text; }
            set { sourceBox.Text = value; }
        }

        bool Compile()
        {
            string output = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".dll");
            CompilerParameters parameters = new CompilerParameters { GenerateInMemory = false, OutputAssembly = output };
            parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Data.dll", "System.Drawing.dll", "System.Windows.Forms.dll", "System.Xml.dll" });
            using (CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp"))
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, Value);
                if (results.Errors.HasErrors)
                {
                    string text = "";
                    foreach (CompilerError error in results.Errors)
                        text += error.Line + ": " + error.ErrorText + Environment.NewLine;
                    Dialogs.Stop(text);
                    return false;
                }
            }
            CompiledAssembly = File.ReadAllBytes(output);
            File.Delete(output);
            Guid = System.Guid.NewGuid().ToString();
            return true;
        }
    }
}
