/*
 * Builds and tears down the application's main menu bar and decides, per menu entry, whether it is
 * enabled, checked or run. BuildMainMenu clears the bar through ClearMenu and then adds menus
 * according to flags in the current user's row. Item handlers and enabled-state checks read the
 * MenuTag stored on each MenuElement. They act only when the tag's Context matches
 * Globals.LastActivatedFormHandle and the owned form found by that handle is a SigForm.
 * HandleShortcutKey maps key presses to first-level menu items, and the module-level fields
 * sideMenu, contextMenu and others are reset on every clear.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikApi;
using Mss = TorlevikUi.Sig;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using TorlevikUi.Forms.Sig;
using TorlevikUi.Forms.Sig.SigClasses;


namespace App.Menus
{
    internal static partial class MenuBuilder
    {

        /// <summary>
        /// Looks up a series name in Globals.Params under a key formatted from numt, sig.Letter1
        /// and Globals.Langue. A missing key and an empty value are handled alike: blnSerie becomes
        /// false and the default caption is returned with its placeholder replaced by numt, so numt
        /// = 3 gives the default text containing "3". blnSerie is only ever cleared here and never
        /// set to true.
        /// </summary>
        private static string BuildSigCaption(Mss.Sig sig, int numt, ref Boolean blnSerie)
        {
            String str1 = string.Format(StringTable.Lookup(76010), numt, sig.Letter1, Globals.Langue);
            string strSerie ="";
            if (Globals.Params.ContainsKey(str1))
            {
                strSerie = Globals.Params[str1];
            }
            if (strSerie == "")
            {
                blnSerie = false;
                return _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(76039), StringTable.Lookup(76056), StringTable.Lookup(76081)).Replace(StringTable.Lookup(76100), numt.ToString());
            }
            // Values of one character are kept as they are. For longer values ending with the
            // looked-up suffix, only the final character is dropped.
            if (strSerie.Length > 1)
            {
                if (strSerie.EndsWith(StringTable.Lookup(18105)))
                {
                    strSerie = strSerie.Substring(0, strSerie.Length - 1);
                }
            }
            return _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(76103), StringTable.Lookup(76110), StringTable.Lookup(76117)) + Api.Proper(strSerie.Trim());
        }

        #region "AMinuscule"

        /// <summary>
        /// Click handler shared by the menu items. Clicks from a menu built for a form other than
        /// the last activated one are ignored entirely.
        /// </summary>
        static void OnMenuItemClick(object sender, EventArgs e)
        {
            MenuElement menuItem = (MenuElement)sender;
            MenuTag ci = (MenuTag)menuItem.Tag;

            if (ci.Context != Globals.LastActivatedFormHandle) { return; }
            Form f = FindOwnedFormByHandle(ci.Context);
            if (f != null)
            {
                if (f is SigForm)
                {
                    SigForm fl = (SigForm)f;
                    GlobalSettings.MainForm.DoInSigForm(fl, ci.Expression);
                }
            }

            // This step runs whenever the context matched, even if no SigForm was found. It makes
            // the clicked item the only checked sibling in its parent, so the group behaves like
            // radio buttons.
            if (ci.Expression.StartsWith(StringTable.Lookup(72546)))
            {
                foreach (BaseItem bi in (menuItem.Parent.SubItems))
                {
                    (bi as ButtonItem).Checked = (bi == menuItem);
                }
            }

        }

        /// <summary>
        /// Enabled-state check for menu items. Every branch requires the tag's form to be the last
        /// activated form, to be a SigForm in insertion mode, and to have ButtonFiltrer hidden.
        /// Specific expressions add a further condition on top of that, and any other expression
        /// needs nothing more. A null form or a non-SigForm gives false.
        /// </summary>
        static bool IsMenuEnabled(MenuElement mi)
        {
            MenuTag ci = (MenuTag)mi.Tag;
            if (ci.Context != Globals.LastActivatedFormHandle) { return false ; }
            Form f = FindOwnedFormByHandle(ci.Context);
            if (f != null)
            {
                if (f is SigForm)
                {
                    SigForm fl = (SigForm)f;
                    if (ci.Expression == StringTable.Lookup(74936))
                    {
                        if (fl.Mode == SigFormMode.ModeInsertion)
                        {
                            if (!fl.ButtonFiltrer.Visible)
                            {
                                // Enabled only when the looked-up boolean column of the form's
                                // current data row is false.
                                return !Convert.ToBoolean(fl.DataSourceRow[StringTable.Lookup(76126)]);
                            }
                        }
                        return false;
                    }
                    if (ci.Expression == StringTable.Lookup(75263))
                    {
                        if (fl.Mode == SigFormMode.ModeInsertion)
                        {
                            if (!fl.ButtonFiltrer.Visible)
                            {
                                // Requires the current user's looked-up flag to be off, and the
                                // looked-up field to exist in the tag's inv.FieldList.
                                if (!Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(76145)]))
                                {
                                    return ci.inv.FieldList.ContainsKey(StringTable.Lookup(76166));
                                }
                            }
                        }
                        return false;
                    }
                    if (ci.Expression.StartsWith(StringTable.Lookup(75386)))
                    {
                        if (fl.Mode == SigFormMode.ModeInsertion)
                        {
                            if (!fl.ButtonFiltrer.Visible)
                            {
                                // The column name is the sig's Letter1 plus a looked-up suffix.
                                // The item is enabled when that column holds non-blank text after
                                // trailing spaces are trimmed.
                                return (fl.DataSourceRow[fl.Sig.Letter1 + StringTable.Lookup(76183)].ToString().TrimEnd() != "");
                            }
                        }
                        return false;
                    }
                    else
                    {
                        if (fl.Mode == SigFormMode.ModeInsertion)
                        {
                            return !fl.ButtonFiltrer.Visible;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a user-flag gate in front of IsMenuEnabled. If the flag is false, the form checks
        /// are never made.
        /// </summary>
        static bool IsMenuEnabledForAdmin(MenuElement mi)
        {
            if (Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(27903)]))
            {
                return IsMenuEnabled(mi);
            }
            return false;
        }

        /// <summary>
        /// Unlike IsFlagOff, a missing column here means disabled. The item is enabled only when
        /// the column exists, its value is false, and IsMenuEnabled agrees.
        /// </summary>
        static bool IsMenuEnabledIfNotRestricted(MenuElement mi)
        {
            if (Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(76190)))
            {
                if (!Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(76190)]))
                {
                    return IsMenuEnabled(mi);
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same context, mode and filter-button guards as IsMenuEnabled. It reports true
        /// only when the SigForm's Filter is a non-empty string.
        /// </summary>
        static bool HasActiveFilter(MenuElement mi)
        {
            MenuTag ci = (MenuTag)mi.Tag;
            if (ci.Context != Globals.LastActivatedFormHandle) { return false; }
            Form f = FindOwnedFormByHandle(ci.Context);
            if (f != null)
            {
                if (f is SigForm)
                {
                    SigForm fl = (SigForm)f;
                    if (fl.Mode == SigFormMode.ModeInsertion)
                    {
                        if (!fl.ButtonFiltrer.Visible)
                        {
                            return (fl.Filter != "");
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        #endregion

        #region "MRCTRL"

        /// <summary>
        /// The item's Tag is turned into a string and passed as-is to the external accounting call.
        /// </summary>
        static void RunExternalAccountingQuery(object sender, EventArgs e)
        {
            MenuElement menuItem = (MenuElement)sender;
            Globals.Main.ExecInExternalAccounting(menuItem.Tag.ToString());
        }

        #endregion

        /// <summary>
        /// Rebuilds the whole main bar. Items are added in order, so their position on the bar
        /// follows the order of the calls below.
        /// </summary>
        internal static void BuildMainMenu()
        {
            Bar b = GlobalSettings.ItemHost.MainBar;
            // Disposes the previous shortcut menu elements flagged for the main form before the
            // bar is cleared. Other entries in the collection are left alone.
            if (Globals.TouchesMajuro != null)
            {
                foreach (MenuElement v in Globals.TouchesMajuro.Values)
                {
                    if (v.UseInMainForm) { v.Dispose(); }
                }
            }
            // Passing true keeps the bar visible and skips the layout pass, because the bar is
            // refilled and laid out at the end of this method.
            ClearMenu(true);
            Mss.Sig sig = Mss._SigsStatic.SigByModule(Mss._SigEnum.Contacts);
            // sideMenu starts disabled with the Contacts sig caption in the current language. It
            // is kept in a static field, which ClearMenu resets.
            sideMenu = new MenuElement(sig.Caption[Globals.Langue]);
            sideMenu.Enabled = false;
            b.Items.AddRange(new BaseItem[] { BuildMainMenu2(), BuildEditMenu(), sideMenu });

            // The document menus are added only when the looked-up .NET module is active and the
            // user's looked-up flag is set. The second and third menus also depend on the
            // application kind and on an option.
            if (Globals.Main.IsModuleDotNet(StringTable.Lookup(33859)))
            {
                if (Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(20708)]))
                {
                    b.Items.Add(BuildDocumentMenu(StringTable.Lookup(31718)));

                }
                if (Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(20708)]))
                {
                    if (Globals.TorlevikAppl == TorlevikAppl.Torlevik || Globals.TorlevikAppl == TorlevikAppl.Both)
                    {
                        b.Items.Add(BuildDocumentMenu(StringTable.Lookup(31721)));

                        if (Globals.TorlevikOptions.Contains(StringTable.Lookup(37194)))
                        {
                            b.Items.Add(BuildDocumentMenu(StringTable.Lookup(36541)));
                        }
                    }
                }
            }


            if (Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(27890)]))
            {
                b.Items.AddRange(new BaseItem[] { BuildBookingMenu(), BuildMenu() });
            }

            if (Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(20708)]))
            {
                if (Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(27903)]))
                {
                    b.Items.Add(Build());
                }
            }

            if (Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(76211)]))
            {
                b.Items.Add(BuildExtraMenu());
            }

            int iIndexPG = b.Items.Add(CreateMainMenu());

            // Customizers are notified only after every menu has been added to the bar, so they
            // see the finished item list.
            GlobalSettings.MainForm.OnMainExec(TorlevikUi.ICustomizers.ExecAction.AfterCreateMainViewMenu);
            if (GlobalSettings.DataSourceName == StringTable.Lookup(20598))
            {
                b.BackColor = Color.Black;
                // Only MenuElement items get the black flat back color, and other item types keep
                // their own.
                foreach (BaseItem bi in b.Items)
                {
                    if (bi is MenuElement)
                    {
                        (bi as MenuElement).FlatBackColor = Color.Black;
                    }
                }
            }
            b.Visible = true;
            b.RecalcLayout();
        }

        /// <summary>
        /// Detaches the handlers wired to two known top-level items before removing them. Removal
        /// with a new EventHandler works because delegates to the same static method compare equal.
        /// </summary>
        internal static void ClearMenu(bool blnDispose)
        {
            Bar b = GlobalSettings.ItemHost.MainBar;
            if (b.Items.Contains(StringTable.Lookup(76224)))
            {
                MenuElement BouGest = (MenuElement)b.Items[StringTable.Lookup(76224)];
                BouGest.PopupShowing -= new EventHandler(PopulateWindowMenu);



            }
            if (b.Items.Contains(StringTable.Lookup(36792)))
            {
                MenuElement NewItem = (MenuElement)b.Items[StringTable.Lookup(36792)];
                NewItem.PopupShowing -= new EventHandler(UpdateParamToggleState);
                if (NewItem.SubItems.Contains(StringTable.Lookup(37635)))
                {
                    MenuElement NewSousItem = (MenuElement)NewItem.SubItems[StringTable.Lookup(37635)];
                    NewSousItem.Click -= new EventHandler(ShowAllowances);
                }
            }

            // Drops the static references to the old items so later code does not reach into menus
            // that are no longer on the bar.
            sideMenu = null;
            contextMenuItem = null;
            contextMenu = null;
            accountingMenuItem = null;
            filterMenuItem = null;
            Globals.Main.PlaceTouchesMajuro(eShortcut.None, null);
            b.Items.Clear();

            // When called with false, as when menus are being removed rather than rebuilt, the
            // now-empty bar is laid out and hidden.
            if (blnDispose == false)
            {
                b.RecalcLayout();
                b.Visible = false;
            }
        }

        /// <summary>
        /// Searches only the direct sub-items of top-level MenuElements, and compares only the
        /// first shortcut of each. The first match is invoked and the search stops.
        /// </summary>
        internal static void HandleShortcutKey(KeyEventArgs e)
        {
            Bar b = GlobalSettings.ItemHost.MainBar;
            foreach (BaseItem bi in b.Items)
            {
                if (bi is MenuElement)
                {

                    foreach (BaseItem bix in bi.SubItems)
                    {
                        if (bix is MenuElement)
                        {
                            if (bix.Shortcuts.Count > 0)
                            {
                                if (bix.Shortcuts[0] != eShortcut.None)
                                {
                                    // The comparison relies on each eShortcut's integer value
                                    // equaling the combined key and modifier value in KeyData.
                                    if ((int)bix.Shortcuts[0] == (int)e.KeyData)
                                    {
                                        (bix as MenuElement).InvokeByCode();
                                        // Marking the key handled keeps it from being processed
                                        // further once the item has been invoked.
                                        e.Handled = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }


        /// <summary>
        /// A missing column counts as off. Otherwise the result is the negation of the user's
        /// boolean value in that column.
        /// </summary>
        static bool IsFlagOff(string dotNETName)
        {
            if (!Globals.CurrentUser.Table.Columns.Contains(dotNETName)) { return true; }
            return !Convert.ToBoolean(Globals.CurrentUser[dotNETName]);
        }
    }
}
