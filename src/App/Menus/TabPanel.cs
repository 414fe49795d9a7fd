/*
 * A ribbon panel that manages its TimerPanel children. It pauses them, finds a free 1-based
 * number, lays them out in a row to the right of the host's confirm button, and asks each to
 * confirm stopping. Only TimerPanel controls are counted or moved.
 */
using DevComponents.DotNetBar;
using System.Windows.Forms;

namespace App.Menus
{
    internal class TabPanel : RibbonPanel
    {
        public TabPanel()
        {
        }

        #region Methods

        internal void ResetChildren()
        {
            ResetChildren(null);
        }

        /// <summary>
        /// Pauses every TimerPanel child except the excluded one; a null argument pauses them all.
        /// </summary>
        internal void ResetChildren(TimerPanel excluded)
        {
            foreach (Control control in this.Controls)
            {
                if (control is TimerPanel)
                {
                    TimerPanel _panel = (TimerPanel)control;
                    if (excluded == null || _panel != excluded)
                    {
                        _panel.PauseTiming();
                    }
                }
            }
        }

        /// <summary>
        /// Walks the TimerPanels in collection order and returns the first running count below that
        /// panel's TabIndex. With TabIndex 1 and 3 it returns 2; with 1 and 2 it returns 3; with
        /// none it returns 1.
        /// </summary>
        internal int FindInsertIndex()
        {
            int _first = 0;
            foreach (Control control in this.Controls)
            {
                if (control is TimerPanel)
                {
                    _first++;
                    TimerPanel _panel = (TimerPanel)control;
                    if (_first < _panel.TabIndex) { return _first; }
                }
            }

            return _first + 1;
        }

        internal int CountChildItems()
        {
            int _count = 0;
            foreach (Control control in this.Controls)
            {
                if (control is TimerPanel)
                {
                    _count++;
                }
            }
            return _count;
        }

        /// <summary>
        /// Renumbers the TabIndex of each TimerPanel as 1, 2, 3 in collection order, which keeps
        /// FindInsertIndex consistent. Each panel is placed 5 px after the confirm button, then
        /// every 5 px plus its width. For example, a button at 100 with width 50 and panels of
        /// width 80 gives 155 and 240.
        /// </summary>
        internal void LayoutChildItems()
        {
            int _num = 0;
            foreach (Control control in this.Controls)
            {
                if (control is TimerPanel)
                {
                    _num++;
                    TimerPanel _panel = (TimerPanel)control;
                    _panel.TabIndex = _num;
                    _panel.Left = GlobalSettings.ItemHost.confirmButton.Left + GlobalSettings.ItemHost.confirmButton.Width + 5 + (_num - 1) * (_panel.Width + 5);
                }
            }
        }

        /// <summary>
        /// Returns true at once if there are no TimerPanels. Otherwise it expands the ribbon,
        /// selects the module tab, and asks each panel from last to first to confirm stopping; the
        /// first refusal returns false and the remaining panels are not asked.
        /// </summary>
        internal bool ValidateChildItems()
        {
            bool _found = false;
            foreach (Control control in this.Controls)
            {
                if (control is TimerPanel)
                {
                    _found = true;
                    break;
                }
            }
            if (!_found) return true;

            if (!GlobalSettings.ItemHost.MainRibbon.Expanded)
            {
                GlobalSettings.ItemHost.MainRibbon.Expanded = true;
            }
            GlobalSettings.ItemHost.MainRibbon.SelectedRibbonTabItem = GlobalSettings.ItemHost.ModuleMenu;
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                Control control = this.Controls[i];
                if (control is TimerPanel)
                {
                    TimerPanel _panel = (TimerPanel)control;
                    if (!_panel.ConfirmStop()) return false;
                }
            }
            return true;
        }

        #endregion
    }
}
