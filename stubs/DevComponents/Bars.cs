// Stand-in for the DevComponents DotNetBar vendor UI library (not served by any registry): the ribbon (RibbonControl,
// RibbonTabItem, RibbonPanel, RibbonBar), the bars (Bar, DockSite, DotNetBarManager). Written from the callers. The
// ribbon is a tab strip of buttons above its panels; each bar shows its items in a Windows Forms ToolStrip. Their
// backgrounds are painted from the style's colour table.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar.Rendering;

namespace DevComponents.DotNetBar
{
    // The strip that shows a host's items.
    internal class ItemStrip : ToolStrip
    {
        public ItemStrip()
        {
            GripStyle = ToolStripGripStyle.Hidden;
            Renderer = StripRenderer.Instance;
            CanOverflow = true;
        }

        internal bool ImageAboveText { get; set; }

        protected override void OnItemAdded(ToolStripItemEventArgs e)
        {
            base.OnItemAdded(e);
            if (ImageAboveText)
            {
                e.Item.TextImageRelation = TextImageRelation.ImageAboveText;
            }
        }
    }

    // Shows items in a strip, rebuilt at the next layout after the items change.
    public class ItemBar : Control, IItemHost, ISupportInitialize
    {
        internal readonly ItemStrip Strip = new ItemStrip();
        private bool dirty;

        public ItemBar()
        {
            Items = new SubItemsCollection(null);
            Items.Host = this;
            Strip.Dock = DockStyle.Fill;
            Controls.Add(Strip);
        }

        public SubItemsCollection Items { get; private set; }
        public eDotNetBarStyle Style { get; set; }
        public string LicenseKey { get; set; }

        void IItemHost.ItemsChanged()
        {
            dirty = true;
            PerformLayout();
        }

        public void RecalcLayout()
        {
            dirty = true;
            PerformLayout();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            RecalcLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (dirty)
            {
                dirty = false;
                Strip.SuspendLayout();
                Strip.Items.Clear();
                BaseItem.AddAll(Items, Strip.Items, false);
                Strip.ResumeLayout();
                if (Parent is RibbonPanel)
                {
                    Parent.PerformLayout();
                }
            }
            base.OnLayout(levent);
        }

        // Clicks the first enabled item (at any depth) that has the key among its shortcuts.
        internal static bool Dispatch(IEnumerable items, Keys keyData)
        {
            foreach (BaseItem item in items)
            {
                if (item.Enabled && item.Shortcuts.Contains((eShortcut)keyData))
                {
                    item.RaiseClick();
                    return true;
                }
                if (Dispatch(item.SubItems, keyData))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Bar : ItemBar
    {
        public eGrabHandleStyle GrabHandleStyle { get; set; }
        public bool Stretch { get; set; }
        public bool MenuBar { get; set; }
        public bool WrapItemsDock { get; set; }
    }

    public class RibbonBar : ItemBar
    {
        private readonly Label title = new Label();

        public RibbonBar()
        {
            title.Dock = DockStyle.Bottom;
            title.TextAlign = ContentAlignment.MiddleCenter;
            title.AutoSize = false;
            title.Height = 16;
            title.BackColor = Color.Transparent;
            Controls.Add(title);
            Strip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            Strip.ImageAboveText = true;
        }

        public bool AutoOverflowEnabled { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (!StylePainter.Paint(e.Graphics, ClientRectangle, this))
            {
                base.OnPaintBackground(e);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            title.Text = Text;
            base.OnTextChanged(e);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            int width = Math.Max(Strip.GetPreferredSize(Size.Empty).Width, TextRenderer.MeasureText(Text, Font).Width);
            return new Size(width + 6, proposedSize.Height);
        }
    }

    public class DockSite : Panel
    {
    }

    public class ColorScheme
    {
        public Color BarBackground { get; set; }
        public Color BarBackground2 { get; set; }
        public Color ItemCheckedBackground { get; set; }
        public Color ItemCheckedBackground2 { get; set; }
        public Color ItemCheckedBorder { get; set; }
        public Color ItemHotBackground { get; set; }
        public Color ItemHotBackground2 { get; set; }
        public Color ItemHotBorder { get; set; }
        public Color ItemPressedBackground { get; set; }
        public Color ItemPressedBackground2 { get; set; }
        public Color ItemPressedBorder { get; set; }
    }

    public class DotNetBarManager : Component
    {
        private Form parentForm;

        public DotNetBarManager()
        {
            AutoDispatchShortcuts = new ShortcutsCollection();
            ColorScheme = new ColorScheme();
        }

        public DotNetBarManager(IContainer container) : this()
        {
            container.Add(this);
        }

        public ShortcutsCollection AutoDispatchShortcuts { get; private set; }
        public ColorScheme ColorScheme { get; private set; }
        public DockSite BottomDockSite { get; set; }
        public DockSite LeftDockSite { get; set; }
        public DockSite RightDockSite { get; set; }
        public DockSite TopDockSite { get; set; }
        public DockSite ToolbarBottomDockSite { get; set; }
        public DockSite ToolbarLeftDockSite { get; set; }
        public DockSite ToolbarRightDockSite { get; set; }
        public DockSite ToolbarTopDockSite { get; set; }
        public bool EnableFullSizeDock { get; set; }
        public string LicenseKey { get; set; }

        public Form ParentForm
        {
            get { return parentForm; }
            set
            {
                parentForm = value;
                Office2007Form form = value as Office2007Form;
                if (form != null)
                {
                    form.AutoDispatch = AutoDispatchShortcuts;
                }
            }
        }

        public eDotNetBarStyle Style { get; set; }
        public bool UseGlobalColorScheme { get; set; }
    }

    public class RibbonPanel : Panel
    {
        public RibbonPanel()
        {
            Style = new ElementStyle();
            StyleMouseDown = new ElementStyle();
            StyleMouseOver = new ElementStyle();
        }

        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; private set; }
        public ElementStyle StyleMouseDown { get; private set; }
        public ElementStyle StyleMouseOver { get; private set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (!StylePainter.Paint(e.Graphics, ClientRectangle, this))
            {
                base.OnPaintBackground(e);
            }
        }

        // The ribbon bars stand left to right in the order they were added, as high as the panel.
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int x = Padding.Left;
            foreach (Control control in Controls)
            {
                RibbonBar bar = control as RibbonBar;
                if (bar != null && bar.Visible)
                {
                    int height = ClientSize.Height - Padding.Vertical;
                    bar.Bounds = new Rectangle(x, Padding.Top, bar.GetPreferredSize(new Size(0, height)).Width, height);
                    x += bar.Width + 2;
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.Resize += delegate { PerformLayout(); };
        }
    }

    public class RibbonTabItem : ButtonItem
    {
        private RibbonPanel panel;
        private bool expanded;

        internal RibbonControl Ribbon
        {
            get { return Owner == null ? null : Owner.Host as RibbonControl; }
        }

        public RibbonPanel Panel
        {
            get { return panel; }
            set
            {
                panel = value;
                if (Ribbon != null)
                {
                    Ribbon.ShowPanels();
                }
            }
        }

        public override bool Expanded
        {
            get { return expanded; }
            set { expanded = value; }
        }

        protected override void OnCheckedChanged()
        {
            if (Checked && Ribbon != null)
            {
                Ribbon.SelectedRibbonTabItem = this;
            }
            base.OnCheckedChanged();
        }

        internal override ToolStripItem CreateView(bool inMenu)
        {
            return inMenu ? base.CreateView(true) : new ToolStripButton();
        }

        internal override void ViewClicked()
        {
            if (Enabled && Ribbon != null)
            {
                Ribbon.SelectedRibbonTabItem = this;
            }
            base.ViewClicked();
        }
    }

    public class RibbonLocalization
    {
        public string MaximizeRibbonText { get; set; }
        public string MinimizeRibbonText { get; set; }
        public string QatAddItemText { get; set; }
        public string QatCustomizeMenuLabel { get; set; }
        public string QatCustomizeText { get; set; }
        public string QatDialogAddButton { get; set; }
        public string QatDialogCancelButton { get; set; }
        public string QatDialogCaption { get; set; }
        public string QatDialogCategoriesLabel { get; set; }
        public string QatDialogOkButton { get; set; }
        public string QatDialogPlacementCheckbox { get; set; }
        public string QatDialogRemoveButton { get; set; }
        public string QatPlaceAboveRibbonText { get; set; }
        public string QatPlaceBelowRibbonText { get; set; }
        public string QatRemoveItemText { get; set; }
    }

    public class RibbonCustomizeEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public delegate void CustomizeMenuPopupEventHandler(object sender, RibbonCustomizeEventArgs e);

    // The ribbon: a strip with the quick access items, one button per tab and the other items, above the panel of
    // the chosen tab.
    public class RibbonControl : Control, IItemHost
    {
        internal readonly ItemStrip Strip = new ItemStrip();
        private RibbonTabItem selected;
        private bool expanded = true;
        private bool dirty;
        private int expandedHeight;

        public RibbonControl()
        {
            Items = new SubItemsCollection(null);
            Items.Host = this;
            QuickToolbarItems = new SubItemsCollection(null);
            QuickToolbarItems.Host = this;
            BackgroundStyle = new ElementStyle();
            SystemText = new RibbonLocalization();
            Strip.Dock = DockStyle.Top;
            Controls.Add(Strip);
        }

        public SubItemsCollection Items { get; private set; }
        public SubItemsCollection QuickToolbarItems { get; private set; }
        public ElementStyle BackgroundStyle { get; private set; }
        public RibbonLocalization SystemText { get; private set; }
        public bool CaptionVisible { get; set; }
        public Font KeyTipsFont { get; set; }
        public bool MdiSystemItemVisible { get; set; }
        public int TabGroupHeight { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public bool IsPopupMode { get; set; }

        public event CustomizeMenuPopupEventHandler BeforeCustomizeMenuPopup;

        public RibbonTabItem SelectedRibbonTabItem
        {
            get { return selected; }
            set
            {
                if (selected == value)
                {
                    ShowPanels();
                    return;
                }
                selected = value;
                foreach (BaseItem item in Items)
                {
                    RibbonTabItem tab = item as RibbonTabItem;
                    if (tab != null && tab.Checked != (tab == value))
                    {
                        tab.Checked = tab == value;
                    }
                }
                ShowPanels();
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value)
                {
                    return;
                }
                expanded = value;
                if (!value)
                {
                    expandedHeight = Height;
                    Height = Strip.Height + Padding.Vertical;
                }
                else if (expandedHeight > 0)
                {
                    Height = expandedHeight;
                }
                ShowPanels();
            }
        }

        // A new tab with its own empty panel, inserted among the items at the given position.
        public RibbonTabItem CreateRibbonTab(string text, string name, int insertPosition)
        {
            RibbonPanel panel = new RibbonPanel();
            Controls.Add(panel);
            RibbonTabItem tab = new RibbonTabItem();
            tab.Name = name;
            tab.Text = text;
            Items.Insert(insertPosition < 0 || insertPosition > Items.Count ? Items.Count : insertPosition, tab);
            tab.Panel = panel;
            return tab;
        }

        public void RecalcLayout()
        {
            dirty = true;
            PerformLayout();
        }

        internal void ShowPanels()
        {
            foreach (BaseItem item in Items)
            {
                RibbonTabItem tab = item as RibbonTabItem;
                if (tab != null && tab.Panel != null)
                {
                    tab.Panel.Visible = expanded && tab == selected;
                }
            }
        }

        void IItemHost.ItemsChanged()
        {
            if (selected == null)
            {
                foreach (BaseItem item in Items)
                {
                    RibbonTabItem tab = item as RibbonTabItem;
                    if (tab != null && tab.Checked)
                    {
                        selected = tab;
                    }
                }
            }
            dirty = true;
            PerformLayout();
        }

        // Keeps the strip docked first, above the panels that fill the rest.
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is RibbonPanel)
            {
                e.Control.Dock = DockStyle.Fill;
                Strip.SendToBack();
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (dirty)
            {
                dirty = false;
                Strip.SuspendLayout();
                Strip.Items.Clear();
                BaseItem.AddAll(QuickToolbarItems, Strip.Items, false);
                if (Strip.Items.Count > 0)
                {
                    Strip.Items.Add(new ToolStripSeparator());
                }
                BaseItem.AddAll(Items, Strip.Items, false);
                Strip.ResumeLayout();
            }
            base.OnLayout(levent);
        }
    }
}
