using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorlevikUi._BaseClasses
{
    /// <summary>The base of the library's dialogs (Office 2007 look): can draw a line under the caption area.</summary>
    public class BaseForm2007 : Form
    {
        bool drawLineBelowCaption;

        public BaseForm2007()
        {
            StartPosition = FormStartPosition.CenterParent;
        }

        public bool DrawLineBelowCaption
        {
            get { return drawLineBelowCaption; }
            set
            {
                drawLineBelowCaption = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (drawLineBelowCaption)
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, ClientSize.Width, 0);
        }
    }

    /// <summary>The base of the library's other windows.</summary>
    public class BaseForm : Form
    {
    }

    /// <summary>A flat progress bar drawn in its ForeColor.</summary>
    public class FlatProgressBar : ProgressBar
    {
        public FlatProgressBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            int range = Maximum - Minimum;
            int width = range <= 0 ? 0 : (int)((long)ClientSize.Width * (Value - Minimum) / range);
            using (Brush brush = new SolidBrush(ForeColor))
                e.Graphics.FillRectangle(brush, 0, 0, width, ClientSize.Height);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }

    /// <summary>A timer that calls its handler once, soon, on the UI thread, and then disposes itself.</summary>
    public class TimerOneShot
    {
        readonly Timer timer = new Timer();

        public TimerOneShot(EventHandler handler) : this(handler, 100)
        {
        }

        public TimerOneShot(EventHandler handler, int milliseconds)
        {
            timer.Interval = Math.Max(1, milliseconds);
            timer.Tick += delegate
            {
                timer.Stop();
                timer.Dispose();
                handler(this, EventArgs.Empty);
            };
            timer.Start();
        }
    }
}
