// Stand-in for the DevComponents DotNetBar vendor UI library (not served by any registry): styles, colour tables and
// the style manager. Written from the callers. Setting a style gives the renderer that style's colour table, which
// the program then changes; the ribbon, the bars and the menus are painted from that table (StylePainter).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevComponents.DotNetBar.Rendering;
using DevComponents.DotNetBar.Metro.ColorTables;

namespace DevComponents.DotNetBar
{
    public class ElementStyle
    {
        public string Class { get; set; } = "";
        public string Name { get; set; }
        public eCornerType CornerType { get; set; }
        public eCornerType CornerTypeTopLeft { get; set; }
        public eCornerType CornerTypeTopRight { get; set; }
        public int CornerDiameter { get; set; }
        public eStyleBorderType Border { get; set; }
        public int BorderWidth { get; set; }
        public Color BorderColor { get; set; }
        public Color BorderBottomColor { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public int BorderTopWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderBottomWidth { get; set; }
        public eColorSchemePart BorderTopColorSchemePart { get; set; }
        public eColorSchemePart BorderColorSchemePart { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
        public eStyleTextAlignment TextLineAlignment { get; set; }
        public Color TextColor { get; set; }
        public Font Font { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
    }

    // A colour given directly or as a part of the colour scheme.
    public class ColorEx
    {
        public Color Color { get; set; }
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    public class ItemStyle
    {
        public eBorderType Border { get; set; }
        public int BorderWidth { get; set; }
        public eBorderSide BorderSide { get; set; }
        public ColorEx ForeColor { get; private set; } = new ColorEx();
        public ColorEx BackColor1 { get; private set; } = new ColorEx();
        public ColorEx BackColor2 { get; private set; } = new ColorEx();
        public ColorEx BorderColor { get; private set; } = new ColorEx();
        public int GradientAngle { get; set; }
        public StringAlignment Alignment { get; set; }
        public StringAlignment LineAlignment { get; set; }
        public bool WordWrap { get; set; }
    }

    public class StyleManager : Component
    {
        private static MetroColorGeneratorParameters metroParameters = MetroColorGeneratorParameters.GetAllPredefinedThemes()[0];
        private static eStyle style;

        public StyleManager()
        {
        }

        public StyleManager(IContainer container) : this()
        {
            container.Add(this);
        }

        // Each style set gives the renderer the style's colour table afresh (in Metro, from the Metro colours).
        public static eStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                ((Office2007Renderer)GlobalManager.Renderer).ColorTable = Office2007ColorTable.Predefined(value, metroParameters);
            }
        }

        public static MetroColorGeneratorParameters MetroColorGeneratorParameters
        {
            get { return metroParameters; }
            set
            {
                metroParameters = value;
                if (style == eStyle.Metro)
                {
                    Style = style;
                }
            }
        }

        public eStyle ManagerStyle
        {
            get { return Style; }
            set { Style = value; }
        }

        public MetroColorGeneratorParameters MetroColorParameters
        {
            get { return metroParameters; }
            set { MetroColorGeneratorParameters = value; }
        }
    }
}

namespace DevComponents.DotNetBar.Rendering
{
    public class LinearGradientColorTable
    {
        // Top to bottom unless an angle is given.
        public LinearGradientColorTable(Color start, Color end)
        {
            Start = start;
            End = end;
            GradientAngle = 90;
        }

        public LinearGradientColorTable(Color start, Color end, float gradientAngle) : this(start, end)
        {
            GradientAngle = (int)gradientAngle;
        }

        public Color Start { get; set; }
        public Color End { get; set; }
        public int GradientAngle { get; set; }
    }

    // The gradients of one state (Default, MouseOver, ...) of a part.
    public class Office2007StateColorTable
    {
        public LinearGradientColorTable Background { get; set; }
        public LinearGradientColorTable BackgroundHighlight { get; set; }
        public LinearGradientColorTable TopBackground { get; set; }
        public LinearGradientColorTable BottomBackground { get; set; }
        public LinearGradientColorTable TopBackgroundHighlight { get; set; }
        public LinearGradientColorTable BottomBackgroundHighlight { get; set; }
        public LinearGradientColorTable BottomHighlight { get; set; }
        public LinearGradientColorTable TitleBackground { get; set; }
        public LinearGradientColorTable ExpandBackground { get; set; }
        public LinearGradientColorTable CaptionTopBackground { get; set; }
        public LinearGradientColorTable CaptionBottomBackground { get; set; }
    }

    // The colours of one part (a bar, the ribbon, a button colour, ...).
    public class Office2007PartColorTable : Office2007StateColorTable
    {
        public Office2007StateColorTable Default { get; private set; } = new Office2007StateColorTable();
        public Office2007StateColorTable DefaultStandalone { get; private set; } = new Office2007StateColorTable();
        public Office2007StateColorTable MouseOver { get; private set; } = new Office2007StateColorTable();
        public Office2007StateColorTable Pressed { get; private set; } = new Office2007StateColorTable();
        public Office2007StateColorTable Selected { get; private set; } = new Office2007StateColorTable();
        public Office2007StateColorTable SelectedMouseOver { get; private set; } = new Office2007StateColorTable();
        public Office2007StateColorTable DroppedDown { get; private set; } = new Office2007StateColorTable();
        public Office2007StateColorTable Active { get; private set; } = new Office2007StateColorTable();
        public LinearGradientColorTable PanelTopBackground { get; set; }
        public LinearGradientColorTable PanelBottomBackground { get; set; }
        public LinearGradientColorTable TabsBackground { get; set; }
        public LinearGradientColorTable TabBackground { get; set; }
        public LinearGradientColorTable TabPanelBackground { get; set; }
        public LinearGradientColorTable ToolbarTopBackground { get; set; }
        public LinearGradientColorTable ToolbarBottomBackground { get; set; }
        public LinearGradientColorTable SelectionBackground { get; set; }
        public LinearGradientColorTable RowNormalBackground { get; set; }
        public LinearGradientColorTable RowMouseOverBackground { get; set; }
        public LinearGradientColorTable RowPressedBackground { get; set; }
        public LinearGradientColorTable RowSelectedBackground { get; set; }
        public LinearGradientColorTable RowSelectedMouseOverBackground { get; set; }
        public LinearGradientColorTable SelectorBackground { get; set; }
        public LinearGradientColorTable SelectorMouseOverBackground { get; set; }
        public LinearGradientColorTable SelectorSign { get; set; }
    }

    // Colour tables by name; a name not yet held gets an empty table.
    public class Office2007ColorTableCollection
    {
        private readonly Dictionary<string, Office2007PartColorTable> tables = new Dictionary<string, Office2007PartColorTable>();

        public Office2007PartColorTable this[string name]
        {
            get
            {
                Office2007PartColorTable table;
                if (!tables.TryGetValue(name, out table))
                {
                    table = new Office2007PartColorTable();
                    tables[name] = table;
                }
                return table;
            }
        }

        public void Clear()
        {
            tables.Clear();
        }
    }

    public class Office2007ColorTable
    {
        public Office2007PartColorTable RibbonBar { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable RibbonControl { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable QuickAccessToolbar { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable Form { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable TabControl { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable SystemButton { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable ComboBox { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable DataGridView { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable Bar { get; private set; } = new Office2007PartColorTable();
        public Office2007PartColorTable ListViewEx { get; private set; } = new Office2007PartColorTable();
        public Office2007ColorTableCollection ButtonItemColors { get; private set; } = new Office2007ColorTableCollection();
        public Office2007ColorTableCollection RibbonButtonItemColors { get; private set; } = new Office2007ColorTableCollection();
        public Office2007ColorTableCollection MenuButtonItemColors { get; private set; } = new Office2007ColorTableCollection();
        public Office2007ColorTableCollection RibbonTabItemColors { get; private set; } = new Office2007ColorTableCollection();
        public Office2007ColorTableCollection RibbonTabGroupColors { get; private set; } = new Office2007ColorTableCollection();

        // Per style: the ribbon's tabs (top, bottom), its panels (light, dark), the bars (light, dark); Metro's from its
        // canvas and base colours.
        private static readonly Dictionary<eStyle, int[]> colors = new Dictionary<eStyle, int[]>
        {
            { eStyle.Office2007Blue, new[] { 0xBFDBFF, 0xA9C9F2, 0xDCE6F4, 0xC9D9ED, 0xDCE6F4, 0xC9D9ED } },
            { eStyle.Office2007Silver, new[] { 0xD7DBE1, 0xC2C8D0, 0xF2F3F5, 0xDDE1E6, 0xE5E8EC, 0xC4CAD2 } },
            { eStyle.Office2007Black, new[] { 0x535353, 0x3D3D3D, 0xE0E1E3, 0xC7C9CC, 0x5C5C5C, 0x3A3A3A } },
            { eStyle.Office2007VistaGlass, new[] { 0x3D4F6B, 0x2A3850, 0xE4EAF2, 0xCDD7E4, 0x4A5A73, 0x2C374A } },
            { eStyle.Office2010Black, new[] { 0x2E2E2E, 0x1F1F1F, 0xC9C9C9, 0xB1B1B1, 0x4B4B4B, 0x2D2D2D } },
        };

        internal static Office2007ColorTable Predefined(eStyle style, MetroColorGeneratorParameters metro)
        {
            int[] rgb;
            Color[] c = colors.TryGetValue(style, out rgb) ? Array.ConvertAll(rgb, x => Color.FromArgb(255, Color.FromArgb(x)))
                : new[] { metro.CanvasColor, metro.CanvasColor, metro.CanvasColor, metro.CanvasColor, metro.BaseColor, ControlPaint.Dark(metro.BaseColor) };
            Office2007ColorTable table = new Office2007ColorTable();
            table.RibbonControl.TabsBackground = new LinearGradientColorTable(c[0], c[1]);
            table.RibbonControl.PanelTopBackground = table.RibbonBar.Default.TopBackground = new LinearGradientColorTable(c[2], c[3]);
            table.RibbonControl.PanelBottomBackground = table.RibbonBar.Default.BottomBackground = new LinearGradientColorTable(c[3], c[2]);
            table.Bar.ToolbarTopBackground = new LinearGradientColorTable(c[4], c[5]);
            table.Bar.ToolbarBottomBackground = new LinearGradientColorTable(c[5], c[4]);
            return table;
        }
    }

    public class BaseRenderer
    {
    }

    public class Office2007Renderer : BaseRenderer
    {
        public Office2007ColorTable ColorTable { get; set; } = new Office2007ColorTable();
    }

    public static class GlobalManager
    {
        public static BaseRenderer Renderer { get; set; } = new Office2007Renderer();
    }

    // Paints the ribbon (tabs, panels, ribbon bars), the bars and the menus' margins with the current colour table,
    // each part's top half with its top gradient and its bottom half with its bottom one.
    internal static class StylePainter
    {
        private static LinearGradientColorTable[] Parts(Control control)
        {
            Office2007ColorTable table = ((Office2007Renderer)GlobalManager.Renderer).ColorTable;
            if (control is RibbonControl)
            {
                return new[] { table.RibbonControl.TabsBackground, table.RibbonControl.TabsBackground };
            }
            if (control is RibbonPanel || control is ToolStripDropDown)
            {
                return new[] { table.RibbonControl.PanelTopBackground, table.RibbonControl.PanelBottomBackground };
            }
            if (control is RibbonBar)
            {
                return new[] { table.RibbonBar.Default.TopBackground, table.RibbonBar.Default.BottomBackground };
            }
            return control is Bar ? new[] { table.Bar.ToolbarTopBackground, table.Bar.ToolbarBottomBackground } : null;
        }

        // False while the table has no colours for the control (no style set): Windows Forms paints it then.
        internal static bool Paint(Graphics g, Rectangle bounds, Control control)
        {
            LinearGradientColorTable[] parts = Parts(control);
            if (parts == null || parts[0] == null || parts[1] == null)
            {
                return false;
            }
            Rectangle top = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height / 2);
            Fill(g, top, parts[0]);
            Fill(g, Rectangle.FromLTRB(bounds.X, top.Bottom, bounds.Right, bounds.Bottom), parts[1]);
            return true;
        }

        private static void Fill(Graphics g, Rectangle r, LinearGradientColorTable colors)
        {
            if (r.Width > 0 && r.Height > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(Rectangle.Inflate(r, 1, 1), colors.Start, colors.End, colors.GradientAngle))
                {
                    g.FillRectangle(brush, r);
                }
            }
        }

        // Black or white, whichever reads on the control's colour; null while it has none.
        internal static Color? TextColor(Control control)
        {
            LinearGradientColorTable[] parts = Parts(control);
            if (parts == null || parts[0] == null)
            {
                return null;
            }
            return parts[0].Start.GetBrightness() < 0.5f ? Color.White : Color.Black;
        }
    }

    // The strips of the ribbon and the bars: painted from the colour table, their items as Windows Forms draws them,
    // in black or white where the program gives them no colour of their own.
    internal class StripRenderer : ToolStripSystemRenderer
    {
        internal static readonly StripRenderer Instance = new StripRenderer();

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (!StylePainter.Paint(e.Graphics, new Rectangle(Point.Empty, e.ToolStrip.Size), e.ToolStrip.Parent))
            {
                base.OnRenderToolStripBackground(e);
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            Color? text = StylePainter.TextColor(e.ToolStrip.Parent);
            if (text != null && e.Item.Enabled && e.TextColor == e.ToolStrip.ForeColor)
            {
                e.TextColor = text.Value;
            }
            base.OnRenderItemText(e);
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            Color? arrow = StylePainter.TextColor(e.Item?.Owner?.Parent);
            if (arrow != null && e.Item.Enabled)
            {
                e.ArrowColor = arrow.Value;
            }
            base.OnRenderArrow(e);
        }
    }

    // The menus: their image margin painted from the colour table.
    internal class MenuRenderer : ToolStripProfessionalRenderer
    {
        internal static readonly MenuRenderer Instance = new MenuRenderer();

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            if (!StylePainter.Paint(e.Graphics, e.AffectedBounds, e.ToolStrip))
            {
                base.OnRenderImageMargin(e);
            }
        }
    }
}

namespace DevComponents.DotNetBar
{
    public static class RibbonPredefinedColorSchemes
    {
        // The control and all it holds are painted again from the current colour table.
        public static void ApplyOffice2007ColorTable(Control control)
        {
            control.Invalidate();
            foreach (Control child in control.Controls)
            {
                ApplyOffice2007ColorTable(child);
            }
        }
    }
}

namespace DevComponents.DotNetBar.Metro.ColorTables
{
    public class MetroColorGeneratorParameters
    {
        private static MetroColorGeneratorParameters[] themes;

        public MetroColorGeneratorParameters(Color canvasColor, Color baseColor)
        {
            CanvasColor = canvasColor;
            BaseColor = baseColor;
            ThemeName = "";
        }

        public MetroColorGeneratorParameters(Color canvasColor, Color baseColor, string themeName) : this(canvasColor, baseColor)
        {
            ThemeName = themeName;
        }

        public Color CanvasColor { get; set; }
        public Color BaseColor { get; set; }
        public string ThemeName { get; set; }

        // The themes offered: "Default" and a few colours, each also as a "Flat" theme.
        public static MetroColorGeneratorParameters[] GetAllPredefinedThemes()
        {
            if (themes == null)
            {
                string[] names = { "Default", "Blue", "Green", "Orange", "Red", "Purple" };
                Color[] colors = { Color.FromArgb(43, 87, 154), Color.FromArgb(0, 114, 198), Color.FromArgb(0, 138, 0), Color.FromArgb(255, 163, 26), Color.FromArgb(192, 0, 0), Color.FromArgb(112, 48, 160) };
                List<MetroColorGeneratorParameters> list = new List<MetroColorGeneratorParameters>();
                for (int i = 0; i < names.Length; i++)
                {
                    list.Add(new MetroColorGeneratorParameters(Color.White, colors[i], names[i]));
                }
                for (int i = 0; i < names.Length; i++)
                {
                    list.Add(new MetroColorGeneratorParameters(Color.White, colors[i], "Flat" + names[i]));
                }
                themes = list.ToArray();
            }
            return themes;
        }
    }

    public class MetroColorTable
    {
        public static Color FlatBaseColor { get; set; }

        public Color CanvasColor { get; set; }
        public Color BaseColor { get; set; }
        public MetroStatusBarColorTable MetroStatusBar { get; private set; } = new MetroStatusBarColorTable();
    }

    public class MetroStatusBarColorTable
    {
        public ElementStyle BackgroundStyle { get; private set; } = new ElementStyle();
    }
}

namespace DevComponents.DotNetBar.Metro.Rendering
{
    using DevComponents.DotNetBar.Metro.ColorTables;

    public static class MetroRender
    {
        // The colours of the current Metro theme (StyleManager.MetroColorGeneratorParameters).
        public static MetroColorTable GetColorTable()
        {
            MetroColorGeneratorParameters parameters = StyleManager.MetroColorGeneratorParameters;
            MetroColorTable table = new MetroColorTable();
            table.CanvasColor = parameters.CanvasColor;
            table.BaseColor = parameters.BaseColor;
            table.MetroStatusBar.BackgroundStyle.BackColor = parameters.BaseColor;
            table.MetroStatusBar.BackgroundStyle.BackColor2 = ControlPaint.Dark(parameters.BaseColor);
            return table;
        }
    }
}
