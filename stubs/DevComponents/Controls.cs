// Stand-in for the DevComponents DotNetBar vendor UI library (not served by any registry): the controls (ButtonX,
// LabelX, PanelEx, TabControl, TextBoxX, ComboBoxEx, CheckBoxX, the editors, AdvTree, ...). Written from the callers;
// each derives from the matching Windows Forms control, and the style properties are plain data.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class PopupItemControl : Button
    {
        public eDotNetBarStyle Style { get; set; }
    }

    // A button; with sub items, a click also shows them as a menu under the button.
    public class ButtonX : PopupItemControl
    {
        private readonly ToolTip tip = new ToolTip();
        private string tooltip = "";

        public ButtonX()
        {
            SubItems = new SubItemsCollection(null);
            ShowSubItems = true;
        }

        public SubItemsCollection SubItems { get; private set; }
        public bool ShowSubItems { get; set; }
        public eButtonColor ColorTable { get; set; }
        public ShapeDescriptor Shape { get; set; }
        public int SubItemsExpandWidth { get; set; }

        public string Tooltip
        {
            get { return tooltip; }
            set
            {
                tooltip = value ?? "";
                tip.SetToolTip(this, tooltip);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (ShowSubItems && SubItems.Count > 0)
            {
                ContextMenuStrip menu = new ContextMenuStrip();
                BaseItem.AddAll(SubItems, menu.Items, true);
                menu.Closed += delegate { BeginInvoke(new MethodInvoker(menu.Dispose)); };
                menu.Show(this, new Point(0, Height));
            }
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

    public class LabelX : Label
    {
        public LabelX()
        {
            BackgroundStyle = new ElementStyle();
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public bool WordWrap { get; set; }
        public StringAlignment TextLineAlignment { get; set; }

        public StringAlignment TextAlignment
        {
            get { return TextAlign == ContentAlignment.MiddleCenter ? StringAlignment.Center : TextAlign == ContentAlignment.MiddleRight ? StringAlignment.Far : StringAlignment.Near; }
            set { TextAlign = value == StringAlignment.Center ? ContentAlignment.MiddleCenter : value == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft; }
        }
    }

    public class PanelEx : Panel
    {
        public PanelEx()
        {
            Style = new ItemStyle();
        }

        public ItemStyle Style { get; private set; }
        public bool AntiAlias { get; set; }
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        // The panel's text, drawn as Windows Forms draws a label.
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | (Style.WordWrap ? TextFormatFlags.WordBreak : 0));
        }
    }

    public class GroupPanel : GroupBox
    {
        public GroupPanel()
        {
            Style = new ElementStyle();
        }

        public ElementStyle Style { get; private set; }
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
    }

    public class ReflectionImage : PictureBox
    {
        public ReflectionImage()
        {
            BackgroundStyle = new ElementStyle();
            SizeMode = PictureBoxSizeMode.CenterImage;
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public bool ReflectionEnabled { get; set; }
    }

    // A tab of a TabControl; its AttachedControl shows while it is selected.
    public class TabItem : BaseItem
    {
        public TabItem()
        {
        }

        public TabItem(IContainer container) : this()
        {
            container.Add(this);
        }

        public Control AttachedControl { get; set; }

        internal TabControl TabControl { get; set; }

        internal override ToolStripItem CreateView(bool inMenu)
        {
            return new ToolStripButton();
        }

        internal override void ViewClicked()
        {
            if (Enabled && TabControl != null)
            {
                TabControl.SelectedTab = this;
            }
            base.ViewClicked();
        }
    }

    public class TabControlPanel : PanelEx
    {
        public TabItem TabItem { get; set; }
    }

    public class TabsCollection : List<TabItem>
    {
        private readonly TabControl owner;

        internal TabsCollection(TabControl owner)
        {
            this.owner = owner;
        }

        public new void Add(TabItem tab)
        {
            base.Add(tab);
            tab.TabControl = owner;
            owner.Rebuild();
        }
    }

    // Tabs as a strip of buttons above the attached panels.
    public class TabControl : Control, ISupportInitialize
    {
        private readonly ItemStrip strip = new ItemStrip();
        private int selectedIndex = -1;

        public TabControl()
        {
            Tabs = new TabsCollection(this);
            strip.Dock = DockStyle.Top;
            Controls.Add(strip);
        }

        public TabsCollection Tabs { get; private set; }
        public bool CanReorderTabs { get; set; }
        public Font SelectedTabFont { get; set; }
        public eTabStripStyle Style { get; set; }
        public eTabLayoutType TabLayoutType { get; set; }

        public int SelectedTabIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                ShowSelected();
            }
        }

        public TabItem SelectedTab
        {
            get { return selectedIndex >= 0 && selectedIndex < Tabs.Count ? Tabs[selectedIndex] : null; }
            set { SelectedTabIndex = Tabs.IndexOf(value); }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Rebuild();
        }

        internal void Rebuild()
        {
            strip.Items.Clear();
            BaseItem.AddAll(Tabs, strip.Items, false);
            ShowSelected();
        }

        private void ShowSelected()
        {
            for (int i = 0; i < Tabs.Count; i++)
            {
                if (Tabs[i].View != null)
                {
                    ((ToolStripButton)Tabs[i].View).Checked = i == selectedIndex;
                }
                if (Tabs[i].AttachedControl != null)
                {
                    Tabs[i].AttachedControl.Visible = i == selectedIndex;
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            strip.SendToBack();
        }
    }

    public class ExplorerBarGroupItem : ButtonItem
    {
        public ExplorerBarGroupItem()
        {
            BackStyle = new ElementStyle();
            TitleStyle = new ElementStyle();
            TitleHotStyle = new ElementStyle();
            ExpandButtonVisible = true;
        }

        public ElementStyle BackStyle { get; private set; }
        public ElementStyle TitleStyle { get; private set; }
        public ElementStyle TitleHotStyle { get; private set; }
        public bool ExpandButtonVisible { get; set; }
        public Color ExpandBorderColor { get; set; }
        public Color ExpandForeColor { get; set; }
        public Color ExpandHotBorderColor { get; set; }
        public Color ExpandHotForeColor { get; set; }

        public event CollectionChangeEventHandler SubItemsChanged;

        internal override void OnSubItemsChanged()
        {
            if (SubItemsChanged != null)
            {
                SubItemsChanged(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
            }
            base.OnSubItemsChanged();
        }

        // A group shows as its title and, below, its items.
        internal override void AddViews(ToolStripItemCollection target, bool inMenu)
        {
            if (target.Count > 0)
            {
                target.Add(new ToolStripSeparator());
            }
            ToolStripLabel title = new ToolStripLabel(Text);
            title.Font = new Font(title.Font, FontStyle.Bold);
            target.Add(title);
            View = title;
            if (Expanded)
            {
                AddAll(SubItems, target, inMenu);
            }
        }

        public override bool Expanded
        {
            get { return base.Expanded; }
            set { base.Expanded = value; }
        }
    }

    // Groups of items, one under another.
    public class ExplorerBar : ItemBar
    {
        public ExplorerBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            BackStyle = new ElementStyle();
        }

        public SubItemsCollection Groups
        {
            get { return Items; }
        }

        public ElementStyle BackStyle { get; private set; }
        public ImageList GroupImages { get; set; }
        public ImageList Images { get; set; }
        public eExplorerBarStockStyle StockStyle { get; set; }
        public bool ThemeAware { get; set; }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    // The settings of a button inside an input control.
    public class InputButtonSettings
    {
        internal EventHandler Changed;
        private bool visible;

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        public eShortcut Shortcut { get; set; }
    }

    // A text box; its custom button (ButtonCustom) shows at its right and raises ButtonCustomClick, as its shortcut
    // does.
    public class TextBoxX : TextBox
    {
        private readonly Button customButton = new Button();

        public TextBoxX()
        {
            Border = new ElementStyle();
            ButtonCustom = new InputButtonSettings();
            customButton.Text = "...";
            customButton.Width = 22;
            customButton.Dock = DockStyle.Right;
            customButton.Cursor = Cursors.Default;
            customButton.Visible = false;
            customButton.Click += delegate { OnButtonCustomClick(EventArgs.Empty); };
            Controls.Add(customButton);
            ButtonCustom.Changed = delegate { customButton.Visible = ButtonCustom.Visible; };
        }

        public ElementStyle Border { get; private set; }
        public InputButtonSettings ButtonCustom { get; private set; }

        public event EventHandler ButtonCustomClick;

        protected virtual void OnButtonCustomClick(EventArgs e)
        {
            if (ButtonCustomClick != null)
            {
                ButtonCustomClick(this, e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (ButtonCustom.Visible && ButtonCustom.Shortcut != eShortcut.None && (eShortcut)e.KeyData == ButtonCustom.Shortcut)
            {
                e.Handled = true;
                OnButtonCustomClick(EventArgs.Empty);
                return;
            }
            base.OnKeyDown(e);
        }
    }

    public class ComboBoxEx : ComboBox
    {
        public eDotNetBarStyle Style { get; set; }

        // Owner-drawn, it draws its items itself: the image of a ComboItem, then the item's text.
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                object item = Items[e.Index];
                Rectangle bounds = e.Bounds;
                DevComponents.Editors.ComboItem comboItem = item as DevComponents.Editors.ComboItem;
                if (comboItem != null && comboItem.Image != null)
                {
                    e.Graphics.DrawImage(comboItem.Image, bounds.X + 1, bounds.Y + (bounds.Height - comboItem.Image.Height) / 2);
                    bounds.X += comboItem.Image.Width + 3;
                }
                TextRenderer.DrawText(e.Graphics, GetItemText(item), e.Font, bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    public class CheckBoxXChangeEventArgs : EventArgs
    {
        public CheckBoxXChangeEventArgs(CheckBoxX newChecked)
        {
            NewChecked = newChecked;
        }

        // The check box after the change.
        public CheckBoxX NewChecked { get; private set; }
    }

    public delegate void CheckBoxXChangeEventHandler(object sender, CheckBoxXChangeEventArgs e);

    public class CheckBoxX : CheckBox
    {
        public CheckBoxX()
        {
            BackgroundStyle = new ElementStyle();
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public eDotNetBarStyle Style { get; set; }

        public object CheckValue
        {
            get { return Checked ? "Y" : "N"; }
            set
            {
                Checked = Convert.ToString(value) == "Y";
            }
        }

        public event CheckBoxXChangeEventHandler CheckedChangedEx;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (CheckedChangedEx != null)
            {
                CheckedChangedEx(this, new CheckBoxXChangeEventArgs(this));
            }
        }
    }

    // An on/off switch: a check box that looks like a button showing OnText or OffText.
    public class SwitchButton : CheckBox
    {
        private string onText = "ON";
        private string offText = "OFF";

        public SwitchButton()
        {
            BackgroundStyle = new ElementStyle();
            Appearance = Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
            Text = offText;
        }

        public string OnText
        {
            get { return onText; }
            set
            {
                onText = value;
                Text = Checked ? onText : offText;
            }
        }

        public string OffText
        {
            get { return offText; }
            set
            {
                offText = value;
                Text = Checked ? onText : offText;
            }
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public eDotNetBarStyle Style { get; set; }

        public bool Value
        {
            get { return Checked; }
            set { Checked = value; }
        }

        public event EventHandler ValueChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            Text = Checked ? onText : offText;
            base.OnCheckedChanged(e);
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
    }

    public class MaskedTextBoxAdv : MaskedTextBox
    {
        public MaskedTextBoxAdv()
        {
            BackgroundStyle = new ElementStyle();
            ButtonClear = new InputButtonSettings();
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public InputButtonSettings ButtonClear { get; private set; }
        public eDotNetBarStyle Style { get; set; }
    }

    public class ListViewEx : ListView
    {
        public ListViewEx()
        {
            Border = new ElementStyle();
        }

        public ElementStyle Border { get; private set; }
    }

    public class DataGridViewX : DataGridView
    {
    }

    // A combo column: its cells keep the ValueMember of the DataSource's item picked and show its DisplayMember.
    public class DataGridViewComboBoxExColumn : DataGridViewComboBoxColumn
    {
        public DataGridViewComboBoxExColumn()
        {
            CellTemplate = new ComboBoxExCell();
        }

        public ComboBoxStyle DropDownStyle { get; set; }

        class ComboBoxExCell : DataGridViewComboBoxCell
        {
            // The DisplayMember of the item whose ValueMember is key (toDisplay), or the other way; null when none has it.
            object Map(object key, bool toDisplay)
            {
                DataGridViewComboBoxColumn column = OwningColumn as DataGridViewComboBoxColumn;
                IListSource source = column == null ? null : column.DataSource as IListSource;
                if (source == null || key == null)
                    return null;
                foreach (object item in source.GetList())
                {
                    PropertyDescriptorCollection members = TypeDescriptor.GetProperties(item);
                    if (Convert.ToString(members[toDisplay ? column.ValueMember : column.DisplayMember].GetValue(item)) == key.ToString())
                        return members[toDisplay ? column.DisplayMember : column.ValueMember].GetValue(item);
                }
                return null;
            }

            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                return Map(value, true) ?? base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }

            // The drop-down opens on the row's own item.
            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                ComboBox combo = (ComboBox)DataGridView.EditingControl;
                combo.SelectedIndex = combo.FindStringExact(Convert.ToString(initialFormattedValue));
            }

            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
            {
                return Map(formattedValue, false) ?? base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            }
        }
    }

    public class BeforeCellPaintEventArgs : EventArgs
    {
        public BeforeCellPaintEventArgs(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; private set; }
        public int ColumnIndex { get; private set; }
    }
}

namespace DevComponents.DotNetBar.Validator
{
    // Marks controls in a colour: their back colour shows it.
    public class Highlighter : Component
    {
        private readonly Dictionary<Control, Color> original = new Dictionary<Control, Color>();

        public Highlighter()
        {
        }

        public Highlighter(IContainer container) : this()
        {
            container.Add(this);
        }

        public Control ContainerControl { get; set; }

        public void SetHighlightColor(Control control, eHighlightColor color)
        {
            if (!original.ContainsKey(control))
            {
                original[control] = control.BackColor;
            }
            control.BackColor = color == eHighlightColor.Red ? Color.MistyRose : original[control];
        }
    }
}

namespace DevComponents.Editors
{
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Controls;

    // An entry of a ComboBoxEx: its text, image and value.
    public class ComboItem
    {
        public ComboItem()
        {
            Text = "";
        }

        public ComboItem(string text) : this()
        {
            Text = text;
        }

        public string Text { get; set; }
        public Image Image { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class IntegerInput : NumericUpDown
    {
        public IntegerInput()
        {
            BackgroundStyle = new ElementStyle();
            ButtonFreeText = new InputButtonSettings();
            Maximum = int.MaxValue;
            Minimum = int.MinValue;
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public InputButtonSettings ButtonFreeText { get; private set; }

        public int MinValue
        {
            get { return (int)Minimum; }
            set { Minimum = value; }
        }

        public new int Value
        {
            get { return (int)base.Value; }
            set { base.Value = value; }
        }

        public new int Increment
        {
            get { return (int)base.Increment; }
            set { base.Increment = value; }
        }
    }

    // An IP address typed as text.
    public class IpAddressInput : TextBox, ISupportInitialize
    {
        public IpAddressInput()
        {
            BackgroundStyle = new ElementStyle();
            ButtonFreeText = new InputButtonSettings();
        }

        public bool AutoOverwrite { get; set; }
        public ElementStyle BackgroundStyle { get; private set; }
        public InputButtonSettings ButtonFreeText { get; private set; }
        public eDotNetBarStyle Style { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevComponents.Editors.DateTimeAdv
{
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Controls;

    // The settings of the calendar that drops down; plain data.
    public class MonthCalendarSettings
    {
        public DateTime[] AnnuallyMarkedDates { get; set; }
        public DateTime[] MarkedDates { get; set; }
        public DateTime[] MonthlyMarkedDates { get; set; }
        public DayOfWeek[] WeeklyMarkedDays { get; set; }
        public ElementStyle BackgroundStyle { get; private set; } = new ElementStyle();
        public ElementStyle CommandsBackgroundStyle { get; private set; } = new ElementStyle();
        public ElementStyle NavigationBackgroundStyle { get; private set; } = new ElementStyle();
        public DateTime DisplayMonth { get; set; }
        public DayOfWeek FirstDayOfWeek { get; set; }
    }

    public class DateTimeInput : DateTimePicker, ISupportInitialize
    {
        private eDateTimePickerFormat format = eDateTimePickerFormat.Short;

        public DateTimeInput()
        {
            BackgroundStyle = new ElementStyle();
            ButtonDropDown = new InputButtonSettings();
            MonthCalendar = new MonthCalendarSettings();
            base.Format = DateTimePickerFormat.Short;
        }

        public bool AutoAdvance { get; set; }
        public ElementStyle BackgroundStyle { get; private set; }
        public InputButtonSettings ButtonDropDown { get; private set; }
        public MonthCalendarSettings MonthCalendar { get; private set; }
        public bool IsPopupCalendarOpen { get; set; }

        public new eDateTimePickerFormat Format
        {
            get { return format; }
            set
            {
                format = value;
                base.Format = value == eDateTimePickerFormat.Long ? DateTimePickerFormat.Long
                    : value == eDateTimePickerFormat.Custom ? DateTimePickerFormat.Custom : DateTimePickerFormat.Short;
            }
        }

        protected override void OnDropDown(EventArgs eventargs)
        {
            IsPopupCalendarOpen = true;
            base.OnDropDown(eventargs);
        }

        protected override void OnCloseUp(EventArgs eventargs)
        {
            IsPopupCalendarOpen = false;
            base.OnCloseUp(eventargs);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevComponents.AdvTree
{
    using DevComponents.DotNetBar;

    public class ColumnWidth
    {
        public int Absolute { get; set; }
    }

    public class ColumnHeader
    {
        public ColumnHeader(string text)
        {
            Text = text;
            Width = new ColumnWidth();
        }

        public string Text { get; set; }
        public ColumnWidth Width { get; private set; }
    }

    public class Cell
    {
        public Cell(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class CellCollection : List<Cell>
    {
        private readonly Node owner;

        internal CellCollection(Node owner)
        {
            this.owner = owner;
        }

        public new void Add(Cell cell)
        {
            base.Add(cell);
            owner.ShowText();
        }
    }

    public class NodeConnector : Component
    {
        public Color LineColor { get; set; }
    }

    // A tree node; it shows its text followed by its cells' texts.
    public class Node : TreeNode
    {
        private string text = "";
        private ElementStyle style;

        public Node()
        {
            Cells = new CellCollection(this);
        }

        public CellCollection Cells { get; private set; }
        public Image Image { get; set; }

        public new string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                ShowText();
            }
        }

        public ElementStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                NodeFont = value != null ? value.Font : null;
            }
        }

        public bool Expanded
        {
            get { return IsExpanded; }
            set
            {
                if (value)
                {
                    Expand();
                }
                else
                {
                    Collapse();
                }
            }
        }

        internal void ShowText()
        {
            string shown = text;
            foreach (Cell cell in Cells)
            {
                shown += "    " + cell.Text;
            }
            base.Text = shown;
        }
    }

    public class AdvTree : TreeView, ISupportInitialize
    {
        public AdvTree()
        {
            BackgroundStyle = new ElementStyle();
            Columns = new List<ColumnHeader>();
            Styles = new List<ElementStyle>();
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public List<ColumnHeader> Columns { get; private set; }
        public List<ElementStyle> Styles { get; private set; }
        public bool KeyboardSearchEnabled { get; set; }
        public bool ColumnsVisible { get; set; }
        public string LicenseKey { get; set; }
        public NodeConnector NodesConnector { get; set; }
        public ElementStyle NodeStyle { get; set; }

        public new Node SelectedNode
        {
            get { return (Node)base.SelectedNode; }
            set { base.SelectedNode = value; }
        }

        public Node FindNodeByName(string name)
        {
            TreeNode[] found = Nodes.Find(name, true);
            return found.Length > 0 ? (Node)found[0] : null;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
