using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorlevikUi
{
    /// <summary>The document and action locks of roaming sessions, asked for by the hosted application.</summary>
    public static class Roaming
    {
        static void Show(string action, string[] args)
        {
            Dialogs.Info(action + " " + string.Join(" ", args));
        }

        public static void suite_roaming_getopendocbyident(params string[] args) { Show("suite_roaming_getopendocbyident", args); }
        public static void suite_roaming_getopenactionbyident(params string[] args) { Show("suite_roaming_getopenactionbyident", args); }
        public static void server_getopendocbyident(params string[] args) { Show("server_getopendocbyident", args); }
        public static void server_getopenactionbyident(params string[] args) { Show("server_getopenactionbyident", args); }
        public static void server_confiscatecpta(params string[] args) { Show("server_confiscatecpta", args); }
        public static void server_confiscatedoc(params string[] args) { Show("server_confiscatedoc", args); }
        public static void server_confiscateaction(params string[] args) { Show("server_confiscateaction", args); }
        public static void suite_roaming_confiscatecpta(params string[] args) { Show("suite_roaming_confiscatecpta", args); }
        public static void suite_roaming_confiscatedoc(params string[] args) { Show("suite_roaming_confiscatedoc", args); }
        public static void suite_roaming_confiscateaction(params string[] args) { Show("suite_roaming_confiscateaction", args); }
    }

    /// <summary>A turning wheel of spokes shown while something runs.</summary>
    public class ProgressIndicator : Control
    {
        public enum StylePresets { MacOSX, Firefox, IE7, Custom }

        readonly Timer timer = new Timer();
        int step;

        public ProgressIndicator()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
            Color = Color.DarkGray;
            NumberSpoke = 12;
            SpokeThickness = 2;
            InnerCircleRadius = 5;
            OuterCircleRadius = 11;
            timer.Interval = 100;
            timer.Tick += delegate { step = (step + 1) % Math.Max(1, NumberSpoke); Invalidate(); };
        }

        public Color Color { get; set; }
        public int NumberSpoke { get; set; }
        public int SpokeThickness { get; set; }
        public int InnerCircleRadius { get; set; }
        public int OuterCircleRadius { get; set; }
        public StylePresets StylePreset { get; set; }

        public int RotationSpeed
        {
            get { return timer.Interval; }
            set { timer.Interval = Math.Max(1, value); }
        }

        public bool Active
        {
            get { return timer.Enabled; }
            set { timer.Enabled = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            PointF centre = new PointF(Width / 2f, Height / 2f);
            int spokes = Math.Max(1, NumberSpoke);
            for (int i = 0; i < spokes; i++)
            {
                double angle = 2 * Math.PI * i / spokes;
                int alpha = Active ? 255 * ((i + spokes - step) % spokes + 1) / spokes : 80;
                using (Pen pen = new Pen(Color.FromArgb(alpha, Color), SpokeThickness))
                {
                    pen.StartCap = pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    e.Graphics.DrawLine(pen,
                        centre.X + (float)(InnerCircleRadius * Math.Cos(angle)), centre.Y + (float)(InnerCircleRadius * Math.Sin(angle)),
                        centre.X + (float)(OuterCircleRadius * Math.Cos(angle)), centre.Y + (float)(OuterCircleRadius * Math.Sin(angle)));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace TorlevikUi.AnimGif
{
    /// <summary>The connection status panel: a turning wheel and the step being done.</summary>
    public class sqlstatus : UserControl
    {
        readonly ProgressIndicator wheel = new ProgressIndicator();
        readonly Label label = new Label();

        public sqlstatus()
        {
            wheel.Dock = DockStyle.Top;
            wheel.Height = 40;
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.TopCenter;
            Controls.Add(label);
            Controls.Add(wheel);
        }

        /// <summary>Shows the step being done.</summary>
        public void change(string text)
        {
            label.Text = text;
            label.Refresh();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            wheel.Active = Visible;
            base.OnVisibleChanged(e);
        }
    }
}

namespace TorlevikUi.Widgets
{
    /// <summary>A widget: a user control that a plug-in DLL provides for the main window's content area.</summary>
    public class WidgetBaseControl : UserControl
    {
        public enum DestroyReasons { acancel, aclose }

        public class DestroyEventArgs : EventArgs
        {
            public readonly DestroyReasons Reason;

            public DestroyEventArgs(DestroyReasons reason)
            {
                Reason = reason;
            }
        }

        public bool SaveSize { get; set; }
        public bool Fill { get; set; }
        public bool Sizable { get; set; }

        public virtual void OnShown()
        {
        }

        public virtual void OnDestroy(DestroyEventArgs e)
        {
        }
    }

    /// <summary>The frame of a widget in the content area: which DLL and class it comes from, and whether it is locked.</summary>
    public class WidgetContainer : Panel
    {
        public readonly string File;
        public readonly string ClassName;
        public readonly bool SaveSize;
        public readonly bool Locked;

        public WidgetContainer(string file, string className, bool saveSize, bool locked)
        {
            File = file;
            ClassName = className;
            SaveSize = saveSize;
            Locked = locked;
            BorderStyle = BorderStyle.FixedSingle;
        }
    }
}

namespace TorlevikUi.MovableControls.Interfaces
{
    /// <summary>A form whose controls the user can move.</summary>
    public interface IFormForMovableControls
    {
    }
}

namespace TorlevikUi.MovableControls.Tools
{
    public enum GripStyle { show, hide }

    /// <summary>Lets the user move a control by dragging it, and resize it by its lower right corner.</summary>
    public class MoverResizer
    {
        const int Grip = 10;
        readonly Control control;
        Point start;
        Rectangle startBounds;
        bool moving, resizing;

        public GripStyle Gripstyle = GripStyle.show;

        public MoverResizer(Control control)
        {
            this.control = control;
            Hook(control);
            foreach (Control child in control.Controls)
                Hook(child);
        }

        void Hook(Control target)
        {
            target.MouseDown += OnMouseDown;
            target.MouseMove += OnMouseMove;
            target.MouseUp += delegate { moving = resizing = false; };
        }

        void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            start = Control.MousePosition;
            startBounds = control.Bounds;
            Point local = control.PointToClient(start);
            resizing = Gripstyle == GripStyle.show && local.X >= control.Width - Grip && local.Y >= control.Height - Grip;
            moving = !resizing;
        }

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point now = Control.MousePosition;
            int dx = now.X - start.X, dy = now.Y - start.Y;
            if (moving)
                control.Location = new Point(startBounds.X + dx, startBounds.Y + dy);
            else if (resizing)
                control.Size = new Size(Math.Max(Grip * 2, startBounds.Width + dx), Math.Max(Grip * 2, startBounds.Height + dy));
        }
    }
}
