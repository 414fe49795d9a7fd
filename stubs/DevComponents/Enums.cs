// Stand-in for the DevComponents DotNetBar vendor UI library (not served by any registry): the enumerations that
// the program names, as plain values. Written from the callers; eShortcut values are the Windows Forms Keys values.
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eShortcut
    {
        None = 0,
        F1 = Keys.F1,
        F2 = Keys.F2,
        Del = Keys.Delete,
        Ins = Keys.Insert,
        CtrlA = Keys.Control | Keys.A,
        CtrlC = Keys.Control | Keys.C,
        CtrlD = Keys.Control | Keys.D,
        CtrlE = Keys.Control | Keys.E,
        CtrlG = Keys.Control | Keys.G,
        CtrlH = Keys.Control | Keys.H,
        CtrlI = Keys.Control | Keys.I,
        CtrlL = Keys.Control | Keys.L,
        CtrlM = Keys.Control | Keys.M,
        CtrlN = Keys.Control | Keys.N,
        CtrlR = Keys.Control | Keys.R,
        CtrlT = Keys.Control | Keys.T,
        CtrlU = Keys.Control | Keys.U,
        CtrlV = Keys.Control | Keys.V,
        CtrlW = Keys.Control | Keys.W,
        CtrlX = Keys.Control | Keys.X,
        CtrlY = Keys.Control | Keys.Y,
        CtrlZ = Keys.Control | Keys.Z,
        CtrlF1 = Keys.Control | Keys.F1,
        CtrlF3 = Keys.Control | Keys.F3,
        CtrlEnter = Keys.Control | Keys.Enter,
        AltF2 = Keys.Alt | Keys.F2,
        AltF3 = Keys.Alt | Keys.F3,
        AltF4 = Keys.Alt | Keys.F4
    }

    public enum eDotNetBarStyle { StyleManagerControlled, Office2007, Office2010, Metro }
    public enum eStyle { Office2007Blue, Office2007Silver, Office2007Black, Office2007VistaGlass, Office2010Black, Metro }
    public enum eButtonColor { Blue, BlueWithBackground, OrangeWithBackground, Office2007WithBackground, Flat }
    public enum eRibbonTabColor { Default, Blue, Orange, Magenta, Green }
    public enum eRibbonTabGroupColor { Default, Blue, Orange, Magenta, Green }
    public enum eButtonStyle { Default, ImageAndText }
    public enum eCornerType { Square, Rounded }
    public enum eBorderType { None, SingleLine, Etched }
    public enum eStyleBorderType { None, Solid }
    public enum eBorderSide { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8 }
    public enum eStyleTextAlignment { Near, Center, Far }
    public enum eColorSchemePart
    {
        None, PanelText, PanelBackground, PanelBackground2, PanelBorder, BarBackground, BarBackground2, BarDockedBorder,
        BarItemText, ItemText, CalendarTitleForeColor
    }
    public enum eGrabHandleStyle { None, ResizeHandle }
    public enum eMenuVisibility { VisibleIfRecentlyUsed, VisibleAlways }
    public enum eItemAlignment { Near, Far }
    public enum eHotTrackingStyle { Default, Image }
    public enum eOrientation { Horizontal, Vertical }
    public enum eHorizontalItemsAlignment { Left, Center, Right }
    public enum eAlertAnimation { None, TopToBottom }
    public enum eBallonStyle { Balloon, Alert, Office2007Alert }
    public enum eTabStripStyle { Flat, VS2005Document }
    public enum eTabLayoutType { FitContainer, FixedWithNavigationBox }
    public enum eExplorerBarStockStyle { SystemColors, OfficeMobile2014 }
}

namespace DevComponents.DotNetBar.Rendering
{
    public enum eOffice2007ColorScheme { Blue, Black, Silver, VistaGlass }
}

namespace DevComponents.DotNetBar.Validator
{
    public enum eHighlightColor { None, Red }
}

// Named by a using directive only.
namespace DevComponents.DotNetBar.SuperGrid
{
}

namespace DevComponents.Editors
{
    public enum eDateTimePickerFormat { Long, Short, Custom }
}
