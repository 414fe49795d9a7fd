using System;
using System.Drawing;
using DevComponents.DotNetBar;

namespace TorlevikUi._BaseClasses
{
    /// <summary>Whether a menu element can be used now; asked each time its menu opens.</summary>
    public delegate bool IsMenuElementEnabled(MenuElement element);

    /// <summary>
    /// An item of the engine's menus: a text, an image (by resource name or given), a test of whether it can be used
    /// and a click handler. An element made for a shortcut only (UseInMainForm) is run by the main window's keys.
    /// </summary>
    public class MenuElement : ButtonItem
    {
        readonly IsMenuElementEnabled isEnabled;

        public bool UseInMainForm;

        public MenuElement(string text)
            : this(text, (Image)null, null, null)
        {
        }

        public MenuElement(string text, string imageName, IsMenuElementEnabled isEnabled, EventHandler click)
            : this(text, string.IsNullOrEmpty(imageName) ? null : _Divers.ImageFromResource(imageName), isEnabled, click)
        {
        }

        public MenuElement(string text, string imageName, IsMenuElementEnabled isEnabled, EventHandler click, bool useInMainForm)
            : this(text, imageName, isEnabled, click)
        {
            UseInMainForm = useInMainForm;
        }

        public MenuElement(string text, Image image, IsMenuElementEnabled isEnabled, EventHandler click)
        {
            Text = text;
            Image = image;
            this.isEnabled = isEnabled;
            if (click != null)
                Click += click;
        }

        /// <summary>Whether the element can be used now (its test, if any).</summary>
        public bool IsEnabledNow()
        {
            return isEnabled == null || isEnabled(this);
        }

        /// <summary>Runs the element as if it were clicked, when it can be used.</summary>
        public void InvokeByCode()
        {
            if (Enabled && IsEnabledNow())
                RaiseClick();
        }

        protected override void OnPopupShowing()
        {
            foreach (BaseItem item in SubItems)
            {
                MenuElement element = item as MenuElement;
                if (element != null && element.isEnabled != null)
                    element.Enabled = element.isEnabled(element);
            }
            base.OnPopupShowing();
        }
    }
}
