// Stand-in for the DevComponents DotNetBar vendor UI library (not served by any registry): the items (BaseItem,
// ButtonItem, LabelItem, ...) that bars, ribbons and menus hold. Written from the callers. Each item shows itself as
// a Windows Forms ToolStrip item (a button, label, menu entry, ...) whose Click reaches the item's Click.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    // A control or item that shows a list of items and rebuilds its view when the list changes.
    internal interface IItemHost
    {
        void ItemsChanged();
    }

    public class SubItemsCollection : CollectionBase
    {
        internal readonly BaseItem Owner;
        internal IItemHost Host;

        internal SubItemsCollection(BaseItem owner)
        {
            Owner = owner;
        }

        public BaseItem this[int index]
        {
            get { return (BaseItem)List[index]; }
        }

        public BaseItem this[string name]
        {
            get
            {
                foreach (BaseItem item in List)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        public int Add(BaseItem item)
        {
            return List.Add(item);
        }

        public void Add(BaseItem item, int index)
        {
            List.Insert(index, item);
        }

        public void AddRange(BaseItem[] items)
        {
            foreach (BaseItem item in items)
            {
                List.Add(item);
            }
        }

        public void Insert(int index, BaseItem item)
        {
            List.Insert(index, item);
        }

        public void Remove(BaseItem item)
        {
            List.Remove(item);
        }

        public void Remove(int index)
        {
            List.RemoveAt(index);
        }

        public bool Contains(BaseItem item)
        {
            return List.Contains(item);
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public int IndexOf(BaseItem item)
        {
            return List.IndexOf(item);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            ((BaseItem)value).Parent = Owner;
            ((BaseItem)value).Owner = this;
            Changed();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((BaseItem)value).Parent = null;
            ((BaseItem)value).Owner = null;
            Changed();
        }

        protected override void OnClearComplete()
        {
            Changed();
        }

        internal void Changed()
        {
            if (Host != null)
            {
                Host.ItemsChanged();
            }
            else if (Owner != null)
            {
                Owner.OnSubItemsChanged();
            }
        }
    }

    public class ShortcutsCollection : CollectionBase
    {
        public eShortcut this[int index]
        {
            get { return (eShortcut)List[index]; }
        }

        public int Add(eShortcut shortcut)
        {
            return List.Add(shortcut);
        }

        public bool Contains(eShortcut shortcut)
        {
            return List.Contains(shortcut);
        }
    }

    public class ItemPaintArgs
    {
        public Graphics Graphics;
    }

    public class ShapeDescriptor
    {
    }

    public class RoundRectangleShapeDescriptor : ShapeDescriptor
    {
    }

    [ToolboxItem(false), DesignTimeVisible(false)]
    public class BaseItem : Component
    {
        private string text = "";
        private bool enabled = true;
        private bool visible = true;
        private string tooltip = "";
        internal SubItemsCollection Owner;
        internal ToolStripItem View;

        public BaseItem()
        {
            SubItems = new SubItemsCollection(this);
            Shortcuts = new ShortcutsCollection();
            GlobalItem = true;
            CanCustomize = true;
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public bool BeginGroup { get; set; }
        public bool GlobalItem { get; set; }
        public bool CanCustomize { get; set; }
        public bool Stretch { get; set; }
        public virtual bool Expanded { get; set; }
        public eItemAlignment ItemAlignment { get; set; }
        public ShortcutsCollection Shortcuts { get; private set; }
        public SubItemsCollection SubItems { get; private set; }
        public BaseItem Parent { get; internal set; }

        public virtual string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Sync();
                OnTextChanged();
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                Sync();
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                Sync();
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set
            {
                tooltip = value ?? "";
                Sync();
            }
        }

        public event EventHandler Click;
        public event EventHandler TextChanged;
        public event EventHandler VisibleChanged;

        public void RaiseClick()
        {
            if (enabled)
            {
                OnClick();
            }
        }

        protected virtual void OnClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        protected virtual void OnTextChanged()
        {
            if (TextChanged != null)
            {
                TextChanged(this, EventArgs.Empty);
            }
        }

        public virtual void Paint(ItemPaintArgs p)
        {
        }

        public virtual void Refresh()
        {
            Sync();
        }

        public virtual void RecalcSize()
        {
        }

        internal virtual void OnSubItemsChanged()
        {
            if (Owner != null)
            {
                Owner.Changed();
            }
        }

        // Adds the views of this item to a strip or a menu.
        internal virtual void AddViews(ToolStripItemCollection target, bool inMenu)
        {
            if (BeginGroup && visible && target.Count > 0)
            {
                target.Add(new ToolStripSeparator());
            }
            View = CreateView(inMenu);
            View.Alignment = ItemAlignment == eItemAlignment.Far && !inMenu ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
            if (View.Tag != this)
            {
                // A view made afresh (a ComboBoxItem keeps its own).
                View.Tag = this;
                View.Click += delegate { ViewClicked(); };
                View.Paint += delegate(object sender, PaintEventArgs e) { Paint(new ItemPaintArgs { Graphics = e.Graphics }); };
            }
            UpdateView();
            target.Add(View);
        }

        internal virtual ToolStripItem CreateView(bool inMenu)
        {
            return new ToolStripLabel();
        }

        internal virtual void ViewClicked()
        {
            RaiseClick();
        }

        internal void Sync()
        {
            if (View != null)
            {
                UpdateView();
            }
        }

        internal virtual void UpdateView()
        {
            View.Text = text;
            View.Enabled = enabled;
            View.Visible = visible;
            View.ToolTipText = tooltip;
        }

        internal static void AddAll(IEnumerable items, ToolStripItemCollection target, bool inMenu)
        {
            foreach (BaseItem item in items)
            {
                item.AddViews(target, inMenu);
            }
        }
    }

    public class ButtonItem : BaseItem
    {
        private bool isChecked;
        private Image image;

        public ButtonItem()
        {
            ShowSubItems = true;
            AutoExpandOnClick = true;
        }

        public ButtonItem(string name, string text) : this()
        {
            Name = name;
            Text = text;
        }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                Sync();
                if (isChecked && !string.IsNullOrEmpty(OptionGroup) && Owner != null)
                {
                    foreach (BaseItem item in Owner)
                    {
                        ButtonItem other = item as ButtonItem;
                        if (other != null && other != this && other.OptionGroup == OptionGroup)
                        {
                            other.Checked = false;
                        }
                    }
                }
                OnCheckedChanged();
            }
        }

        protected virtual void OnCheckedChanged()
        {
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Sync();
            }
        }

        public string OptionGroup { get; set; }
        public string CommandParameter { get; set; }
        public bool ShowSubItems { get; set; }
        public bool AutoExpandOnClick { get; set; }
        public eButtonStyle ButtonStyle { get; set; }
        public eButtonColor ColorTable { get; set; }
        public ShapeDescriptor Shape { get; set; }
        public Color FlatBackColor { get; set; }
        public Color FlatDisabledBackColor { get; set; }
        public int SubItemsExpandWidth { get; set; }
        public int ImagePaddingHorizontal { get; set; }
        public int ImagePaddingVertical { get; set; }
        public eHotTrackingStyle HotTrackingStyle { get; set; }
        public Cursor Cursor { get; set; }
        public Size Size { get; set; }

        public event EventHandler PopupShowing;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;

        public override bool Expanded
        {
            get
            {
                ToolStripDropDownItem drop = View as ToolStripDropDownItem;
                return drop != null && drop.DropDown.Visible;
            }
            set
            {
                ToolStripDropDownItem drop = View as ToolStripDropDownItem;
                if (drop == null)
                {
                    return;
                }
                if (value && PopupEnabled)
                {
                    drop.ShowDropDown();
                }
                else if (!value)
                {
                    drop.HideDropDown();
                }
            }
        }

        internal override ToolStripItem CreateView(bool inMenu)
        {
            ToolStripItem view;
            if (inMenu)
            {
                view = new ToolStripMenuItem();
            }
            else if (SubItems.Count > 0)
            {
                view = new ToolStripDropDownButton();
            }
            else
            {
                view = new ToolStripButton();
            }
            ToolStripDropDownItem drop = view as ToolStripDropDownItem;
            if (drop != null && SubItems.Count > 0)
            {
                // Filled when it opens, after PopupShowing, so that the handlers' changes show.
                drop.DropDownItems.Add(new ToolStripSeparator());
                drop.DropDown.Renderer = DevComponents.DotNetBar.Rendering.MenuRenderer.Instance;
                drop.DropDownOpening += delegate { FillPopup(drop.DropDownItems); };
            }
            view.MouseDown += delegate(object sender, MouseEventArgs e) { if (MouseDown != null) { MouseDown(this, e); } };
            view.MouseUp += delegate(object sender, MouseEventArgs e) { if (MouseUp != null) { MouseUp(this, e); } };
            return view;
        }

        // A popup is filled each time it opens, so a change of its items needs no new view (and a PopupShowing
        // handler may change them while it opens).
        internal override void OnSubItemsChanged()
        {
            if (!(View is ToolStripDropDownItem))
            {
                base.OnSubItemsChanged();
            }
        }

        // Items of an option group act as radio items: a click checks the item and clears the others.
        internal override void ViewClicked()
        {
            if (Enabled && !string.IsNullOrEmpty(OptionGroup))
            {
                Checked = true;
            }
            base.ViewClicked();
        }

        internal virtual bool PopupEnabled
        {
            get { return ShowSubItems; }
        }

        internal void FillPopup(ToolStripItemCollection target)
        {
            OnPopupShowing();
            target.Clear();
            if (PopupEnabled)
            {
                AddAll(SubItems, target, true);
            }
        }

        protected virtual void OnPopupShowing()
        {
            if (PopupShowing != null)
            {
                PopupShowing(this, EventArgs.Empty);
            }
        }

        internal override void UpdateView()
        {
            base.UpdateView();
            View.Image = image;
            View.DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text
                : ButtonStyle == eButtonStyle.ImageAndText || View is ToolStripMenuItem ? ToolStripItemDisplayStyle.ImageAndText
                : ToolStripItemDisplayStyle.Image;
            if (View.DisplayStyle == ToolStripItemDisplayStyle.Image && View.ToolTipText == "")
            {
                View.ToolTipText = Text;
            }
            if (!Size.IsEmpty)
            {
                View.AutoSize = false;
                View.Size = Size;
            }
            ToolStripButton button = View as ToolStripButton;
            if (button != null)
            {
                button.Checked = isChecked;
            }
            ToolStripMenuItem menu = View as ToolStripMenuItem;
            if (menu != null)
            {
                menu.Checked = isChecked;
                menu.ShortcutKeyDisplayString = Shortcuts.Count > 0 ? new KeysConverter().ConvertToString((Keys)Shortcuts[0]) : null;
            }
        }
    }

    public class LabelItem : BaseItem
    {
        private Color foreColor = Color.Empty;
        private Font font;

        public int Width { get; set; }
        public StringAlignment TextAlignment { get; set; }
        public StringAlignment TextLineAlignment { get; set; }
        public eBorderSide BorderSide { get; set; }
        public eBorderType BorderType { get; set; }
        public int PaddingTop { get; set; }
        public int PaddingBottom { get; set; }

        public Color ForeColor
        {
            get { return foreColor; }
            set
            {
                foreColor = value;
                Sync();
            }
        }

        public Font Font
        {
            get { return font; }
            set
            {
                font = value;
                Sync();
            }
        }

        internal override void UpdateView()
        {
            base.UpdateView();
            if (!foreColor.IsEmpty)
            {
                View.ForeColor = foreColor;
            }
            if (font != null)
            {
                View.Font = font;
            }
            if (Width > 0)
            {
                View.AutoSize = false;
                View.Width = Width;
            }
        }
    }

    public class ProgressBarItem : BaseItem
    {
        private int maximum = 100;
        private int value;

        public ElementStyle BackStyle { get; private set; } = new ElementStyle();
        public float ChunkGradientAngle { get; set; }
        public eMenuVisibility MenuVisibility { get; set; }
        public bool RecentlyUsed { get; set; }

        public int Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                Sync();
            }
        }

        public int Value
        {
            get { return value; }
            set
            {
                this.value = Math.Max(0, Math.Min(maximum, value));
                Sync();
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ValueChanged;

        internal override ToolStripItem CreateView(bool inMenu)
        {
            return new ToolStripProgressBar();
        }

        internal override void UpdateView()
        {
            base.UpdateView();
            ToolStripProgressBar bar = (ToolStripProgressBar)View;
            bar.Maximum = maximum;
            bar.Value = value;
        }
    }

    public class ComboBoxItem : BaseItem
    {
        // The combo box lives as long as the item, so that Items and SelectedIndex hold without a view.
        private readonly ToolStripComboBox combo = new ToolStripComboBox();

        public ComboBoxItem()
        {
            combo.SelectedIndexChanged += delegate
            {
                if (SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this, EventArgs.Empty);
                }
            };
        }

        public ComboBox.ObjectCollection Items
        {
            get { return combo.Items; }
        }

        public int SelectedIndex
        {
            get { return combo.SelectedIndex; }
            set { combo.SelectedIndex = value; }
        }

        public int DropDownHeight
        {
            get { return combo.DropDownHeight; }
            set { combo.DropDownHeight = value; }
        }

        public int ComboWidth
        {
            get { return combo.Width; }
            set { combo.Width = value; }
        }

        public ComboBoxStyle DropDownStyle
        {
            get { return combo.DropDownStyle; }
            set { combo.DropDownStyle = value; }
        }

        public override string Text
        {
            get { return combo.Text; }
            set { combo.Text = value; }
        }

        public event EventHandler SelectedIndexChanged;

        internal override ToolStripItem CreateView(bool inMenu)
        {
            return combo;
        }

        internal override void UpdateView()
        {
            View.Enabled = Enabled;
            View.Visible = Visible;
            View.ToolTipText = Tooltip;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                combo.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class SwitchButtonItem : BaseItem
    {
        private bool value;

        public int ButtonHeight { get; set; }
        public int ButtonWidth { get; set; }
        public string OnText { get; set; } = "ON";
        public string OffText { get; set; } = "OFF";
        public Font SwitchFont { get; set; }

        public bool Value
        {
            get { return value; }
            set
            {
                if (this.value == value)
                {
                    return;
                }
                this.value = value;
                Sync();
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ValueChanged;

        internal override ToolStripItem CreateView(bool inMenu)
        {
            return new ToolStripButton();
        }

        internal override void ViewClicked()
        {
            Value = !Value;
            base.ViewClicked();
        }

        internal override void UpdateView()
        {
            base.UpdateView();
            View.Text = value ? OnText : OffText;
            ((ToolStripButton)View).Checked = value;
        }
    }

    // Groups items; in a strip or a menu its items show in its place.
    public class ItemContainer : BaseItem
    {
        public eOrientation LayoutOrientation { get; set; }
        public int ItemSpacing { get; set; }
        public eHorizontalItemsAlignment HorizontalItemAlignment { get; set; }
        public ElementStyle BackgroundStyle { get; private set; } = new ElementStyle();
        public Size MinimumSize { get; set; }

        internal override void AddViews(ToolStripItemCollection target, bool inMenu)
        {
            if (!Visible)
            {
                return;
            }
            if (BeginGroup && target.Count > 0)
            {
                target.Add(new ToolStripSeparator());
            }
            AddAll(SubItems, target, inMenu);
        }
    }

    public class GalleryContainer : ItemContainer
    {
        public bool EnableGalleryPopup { get; set; }
        public bool PopupUsesStandardScrollbars { get; set; }
    }

    // The application button at the left of the ribbon: its items show as its menu.
    public class Office2007StartButton : ButtonItem
    {
        internal override bool PopupEnabled
        {
            get { return true; }
        }
    }

    public class QatCustomizeItem : BaseItem
    {
        internal override void AddViews(ToolStripItemCollection target, bool inMenu)
        {
        }
    }
}
