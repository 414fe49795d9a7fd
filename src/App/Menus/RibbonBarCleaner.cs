/*
 * A ribbon panel that can tear down its contents: it disposes every ribbon bar it holds, together
 * with their items, and then empties its control collection. The two data tables are only held
 * here.
 */
using DevComponents.DotNetBar;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

namespace App.Menus
{
    [DesignerCategory("")]
    internal class RibbonBarCleaner : RibbonPanel
    {
        #region Fields
        internal DataTable ItemsTable;
        internal DataTable LookupTable;
        #endregion

        #region Constructors
        public RibbonBarCleaner()
        {
        }
        #endregion

        #region Methods

        internal void DisposeRibbonBars()
        {
            // Disposing a control removes it from its parent's Controls, so the loop runs over a
            // copy to avoid changing the collection while enumerating it.
            foreach (Control control in new System.Collections.ArrayList(this.Controls))
            {
                if (control is RibbonBar)
                {
                    RibbonBar _ribbonBar = (RibbonBar)control;
                    foreach (BaseItem item in _ribbonBar.Items)
                    {
                        item.Dispose();
                    }
                    _ribbonBar.Items.Clear();
                    _ribbonBar.Dispose();
                }
            }
            // Controls that are not ribbon bars are removed here, but they are not disposed.
            this.Controls.Clear();
        }
        #endregion
    }
}
