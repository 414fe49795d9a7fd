/*
 * Rebuilds the main bar's menu. It first clears the existing menu through MenuBuilder.ClearMenu,
 * then builds two top-level menus whose captions are chosen by the current language, adds them to
 * the bar and recalculates the bar's layout. Only the login entry is wired to a handler; the
 * window entries are created disabled with their shortcuts already assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikComponents;
using TorlevikController;
using TorlevikUi;
using TorlevikUi._BaseClasses;


namespace App.Menus
{
    internal static class MenuBuilder2
    {
        internal static void BuildAppMenu()
        {
            /*===================================================* 
             * Construction du supMenu
             *===================================================*/
            Bar supMenu = GlobalSettings.ItemHost.MainBar;
            // The menu is cleared first so that repeated calls do not add the same entries to the
            // bar twice.
            MenuBuilder.ClearMenu(true);
            // Each caption is chosen through _Divers.Iif_langue from the current language and
            // three table strings.
            MenuElement supFenetres = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(79006), StringTable.Lookup(79017), StringTable.Lookup(79034)));
            // Login is the only entry here with a click handler, and the only enabled one besides
            // the containers; Ctrl+F3 triggers it.
            MenuElement supTopMenuItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(79172), StringTable.Lookup(79193), StringTable.Lookup(79224)), StringTable.Lookup(79259), null, new EventHandler(LoginClick));
            int topShortcutIndex = supTopMenuItem.Shortcuts.Add(eShortcut.CtrlF3);
            MenuElement supDownMenuItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(80330), StringTable.Lookup(84112), StringTable.Lookup(11648)));
            int downShortcutIndex = supDownMenuItem.Shortcuts.Add(eShortcut.CtrlW);
            // BeginGroup puts a separator before this entry.
            supDownMenuItem.BeginGroup = true;
            supDownMenuItem.Enabled = false;
            supFenetres.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] { supTopMenuItem, supDownMenuItem });
            MenuElement supWindowsBigMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(78881), StringTable.Lookup(78892), StringTable.Lookup(78911)));
            // The window commands start disabled, so their Ctrl+X, Ctrl+C and Ctrl+V shortcuts do
            // nothing until something enables the entries.
            MenuElement supMaximizeMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(84125), StringTable.Lookup(84132), StringTable.Lookup(84147))); supMaximizeMenu.Enabled = false;
            supMaximizeMenu.Shortcuts.Add(eShortcut.CtrlX);
            MenuElement supMinimizeMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(84160), StringTable.Lookup(84169), StringTable.Lookup(84186))); supMinimizeMenu.Enabled = false;
            int minimizeShortcutIndex = supMinimizeMenu.Shortcuts.Add(eShortcut.CtrlC);
            MenuElement supFenetreSuivanteMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(84199), StringTable.Lookup(84210), StringTable.Lookup(84225))); supFenetreSuivanteMenu.Enabled = false;
            int nextWindowShortcutIndex = supFenetreSuivanteMenu.Shortcuts.Add(eShortcut.CtrlV);
            MenuElement supFenetrePrecedenteMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(84238), StringTable.Lookup(84249), StringTable.Lookup(84262))); supFenetrePrecedenteMenu.Enabled = false;
            supFenetrePrecedenteMenu.BeginGroup = true;

            supWindowsBigMenu.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] { supMaximizeMenu, supMinimizeMenu, supFenetreSuivanteMenu, supFenetrePrecedenteMenu });

            supMenu.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] { supFenetres, supWindowsBigMenu });

            // RecalcLayout is needed so the bar measures and places the items added above.
            supMenu.Visible = true;
            supMenu.RecalcLayout();
        }
        private static void LoginClick(object sender, EventArgs e)
        {
            // Logs in without loading a Sig; the result is kept in a local and not acted on.
            bool loggedIn = GlobalSettings.MainForm.Login(LoginModeEnum.WithoutLoadSig);
        }

    }
}
