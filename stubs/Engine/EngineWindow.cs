// Stand-in for the business screens of the Torlevik ERP engine (TorlevikUi.dll, a whole application the starter
// hosts and that is not rebuilt here): each command opens a plain window that names the command and its arguments.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TorlevikUi
{
    /// <summary>A plain window of the engine: a label naming what it stands for.</summary>
    public class EngineForm : Form
    {
        public EngineForm()
        {
            Width = 480;
            Height = 200;
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.Text = GetType().Name;
            Controls.Add(label);
            Text = label.Text;
        }

        internal EngineForm(string text) : this()
        {
            Text = text;
            Controls[0].Text = text;
        }
    }

    internal static class EngineWindow
    {
        internal static readonly List<Form> Open = new List<Form>();

        internal static string Describe(string command, object[] args)
        {
            string[] texts = Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString());
            return command + "(" + string.Join(", ", texts) + ")";
        }

        /// <summary>Shows a window naming the command; modal when asked, else owned by the starter's window.</summary>
        internal static Form Show(bool modal, string command, params object[] args)
        {
            EngineForm form = new EngineForm(Describe(command, args));
            form.FormClosed += (s, e) => Open.Remove(form);
            Open.Add(form);
            if (modal)
            {
                form.ShowDialog(Globals.iw);
                return form;
            }
            form.Owner = Main.Host as Form;
            form.Show();
            return form;
        }

        internal static Form Show(string command, params object[] args)
        {
            return Show(false, command, args);
        }
    }
}
