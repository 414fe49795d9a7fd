// Stand-in for the DevComponents DotNetBar vendor UI library (not served by any registry): styles, colour tables and
// the style manager, as plain data. Written from the callers; nothing here draws: Windows Forms draws the controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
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

        public StyleManager()
        {
        }

        public StyleManager(IContainer container) : this()
        {
            container.Add(this);
        }

        public static eStyle Style { get; set; }

        public static MetroColorGeneratorParameters MetroColorGeneratorParameters
        {
            get { return metroParameters; }
            set { metroParameters = value; }
        }

        public eStyle ManagerStyle
        {
            get { return Style; }
            set { Style = value; }
        }

        public MetroColorGeneratorParameters MetroColorParameters
        {
            get { return metroParameters; }
            set { metroParameters = value; }
        }
    }
}

namespace DevComponents.DotNetBar.Rendering
{
    public class LinearGradientColorTable
    {
        public LinearGradientColorTable(Color start, Color end)
        {
            Start = start;
            End = end;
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
}

namespace DevComponents.DotNetBar
{
    public static class RibbonPredefinedColorSchemes
    {
        // The colour table is data only here: Windows Forms draws the controls, so there is nothing to apply.
        public static void ApplyOffice2007ColorTable(Control control)
        {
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
