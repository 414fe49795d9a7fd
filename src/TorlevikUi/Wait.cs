using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorlevikUi.Wait
{
    /// <summary>The wait window: a small borderless window with a message, shown during long work.</summary>
    public static class WaitStatic
    {
        static Form window;
        static Label label;

        public static void WaitWindow(string message)
        {
            if (window == null || window.IsDisposed)
            {
                window = SmallWindow(70);
                label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
                window.Controls.Add(label);
                window.Show();
            }
            label.Text = message;
            window.Refresh();
            Application.DoEvents();
        }

        // The small, always-on-top window of the wait and progress displays
        internal static Form SmallWindow(int height)
        {
            return new Form
            {
                FormBorderStyle = FormBorderStyle.FixedSingle,
                ControlBox = false,
                ShowInTaskbar = false,
                TopMost = true,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(360, height),
                Text = "Torlevik"
            };
        }

        public static void WaitClear()
        {
            if (window != null && !window.IsDisposed)
                window.Close();
            window = null;
        }
    }
}

namespace TorlevikUi
{
    /// <summary>The progress window of long batches: created with its number of steps, advanced, destroyed.</summary>
    public static class Progress
    {
        static Form window;
        static ProgressBar bar;

        public static void ProgressCreate(int steps)
        {
            ProgressDestroy();
            window = Wait.WaitStatic.SmallWindow(40);
            bar = new ProgressBar { Dock = DockStyle.Fill, Maximum = Math.Max(1, steps) };
            window.Controls.Add(bar);
            window.Show();
            Application.DoEvents();
        }

        public static void ProgressIncrement(int steps)
        {
            if (bar == null || bar.IsDisposed)
                return;
            bar.Value = Math.Min(bar.Maximum, bar.Value + steps);
            window.Refresh();
            Application.DoEvents();
        }

        public static void ProgressDestroy()
        {
            if (window != null && !window.IsDisposed)
                window.Close();
            window = null;
            bar = null;
        }
    }
}
