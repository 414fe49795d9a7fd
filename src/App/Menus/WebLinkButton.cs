/*
 * A ribbon button that opens a stored URL. When the main ribbon is expanded it navigates directly.
 * Otherwise it invalidates the ribbon and hands the URL, with a string table prefix, to the host's
 * activation timer through the timer's Tag, then enables the timer. Its shape is switched at paint
 * time like the localized tab item.
 */
using System.ComponentModel;
using DevComponents.DotNetBar;
using TorlevikApi;

namespace App.Menus
{
    [DesignerCategory("")]
    internal class WebLinkButton : ButtonItem
    {
        #region Fields

        private LocalizedTabItem parentTab;
        private bool isRounded = false;

        /// <summary>
        /// Starts empty, so a click before it is set passes an empty string along.
        /// </summary>
        internal string Url = "";
        #endregion

        #region Constructors

        public WebLinkButton(LocalizedTabItem tab)
        {
            this.ColorTable = eButtonColor.BlueWithBackground;
            parentTab = tab;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// The owning tab is collapsed first when the ribbon is not expanded, and that same
        /// expanded state then picks the path below.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            if (!GlobalSettings.ItemHost.MainRibbon.Expanded)
            {
                parentTab.Expanded = false;
            }
            if (GlobalSettings.ItemHost.MainRibbon.Expanded)
            {
                Api.WebNavigate(Url);
            }
            else
            {
                GlobalSettings.ItemHost.MainRibbon.Invalidate();
                // The Tag is set before the timer is enabled, so the prefixed URL is in place when
                // the timer first fires.
                GlobalSettings.ItemHost.ActivationTimer.Tag = StringTable.Lookup(601233) + Url;
                GlobalSettings.ItemHost.ActivationTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Same shape switching as the localized tab item, with its own isRounded flag.
        /// </summary>
        public override void Paint(ItemPaintArgs p)
        {
            if (GlobalSettings.DataSourceName == StringTable.Lookup(20587) || GlobalSettings.DataSourceName == StringTable.Lookup(20598))
            {
                if (!isRounded)
                {
                    this.Shape = new RoundRectangleShapeDescriptor();
                    isRounded = true;
                }
            }
            else if (GlobalSettings.DataSourceName != StringTable.Lookup(20587) && GlobalSettings.DataSourceName != StringTable.Lookup(20598) && isRounded)
            {
                this.Shape = null;
                isRounded = false;
            }
            base.Paint(p);
        }
        #endregion
    }
}
