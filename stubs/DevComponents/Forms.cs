// Stand-in for the DevComponents DotNetBar vendor UI library (not served by any registry): the forms
// (Office2007RibbonForm, Office2007Form, MetroForm and the program's MetroFormZallarel), Balloon and BalloonTip.
// Written from the callers; they are plain Windows Forms forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class Office2007Form : Form
    {
        public bool EnableGlass { get; set; }
        public bool Flat { get; set; }
        public int TopLeftCornerSize { get; set; }
        public int TopRightCornerSize { get; set; }
        public int BottomLeftCornerSize { get; set; }
        public int BottomRightCornerSize { get; set; }

        // Set by the form's DotNetBarManager: keys left to the focused control.
        internal ShortcutsCollection AutoDispatch;

        // Item shortcuts of the form's ribbons and bars, as DotNetBar dispatches them.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (AutoDispatch != null && AutoDispatch.Contains((eShortcut)keyData))
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
            return DispatchShortcut(Controls, keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        private static bool DispatchShortcut(Control.ControlCollection controls, Keys keyData)
        {
            foreach (Control control in controls)
            {
                RibbonControl ribbon = control as RibbonControl;
                ItemBar bar = control as ItemBar;
                if (ribbon != null && (ItemBar.Dispatch(ribbon.QuickToolbarItems, keyData) || ItemBar.Dispatch(ribbon.Items, keyData)))
                {
                    return true;
                }
                if (bar != null && ItemBar.Dispatch(bar.Items, keyData))
                {
                    return true;
                }
                if (!(control is Form) && DispatchShortcut(control.Controls, keyData))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Office2007RibbonForm : Office2007Form
    {
    }

    public class Balloon : Form
    {
        public Balloon()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }

        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public Font CaptionFont { get; set; }
        public eBallonStyle Style { get; set; }
    }

    // A tooltip that gives controls a caption and a text.
    public class BalloonTip : Component
    {
        private readonly ToolTip tip = new ToolTip();

        public eAlertAnimation AlertAnimation { get; set; }
        public bool AutoClose { get; set; }
        public int AutoCloseTimeOut { get; set; }
        public int DefaultBalloonWidth { get; set; }
        public eBallonStyle Style { get; set; }

        public bool ShowAlways
        {
            get { return tip.ShowAlways; }
            set { tip.ShowAlways = value; }
        }

        public void SetBalloonCaption(Control control, string caption)
        {
            tip.ToolTipTitle = caption ?? "";
        }

        public void SetBalloonText(Control control, string text)
        {
            tip.SetToolTip(control, text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                tip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

namespace DevComponents.DotNetBar.Metro
{
    // The program's base form of its Metro-styled dialogs (its callers pass "Metro style chosen" for both flags);
    // Windows Forms draws it, so the flags change nothing.
    public class MetroFormZallarel : Office2007Form
    {
        public MetroFormZallarel(bool metroStyle, bool metroCaption)
        {
        }

        public bool DrawLineBelowCaption { get; set; }
    }

    public class MetroStatusBar : Control
    {
    }
}
