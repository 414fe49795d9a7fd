/*
 * Builds one top-level menu and its items, and supplies the click handlers and bool-returning
 * state callbacks those items use. BuildMainMenu2 gives each item a caption from Iif_langue,
 * called with Globals.Langue and three StringTable lookups, and adds the items to root in a fixed
 * order. Several items are created only when flags in Globals.CurrentUser,
 * Globals.TorlevikOptions, the site name, TorlevikVersion or a null VirtualUI allow them. The
 * handlers work on shared global state (GlobalSettings.MainForm, Globals.Main,
 * GlobalSettings.ItemHost). The print handlers act on the form returned by WonTopForm, and only
 * when it implements IPrintableForm.
 */
using System;

namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        /// <summary>
        /// Builds a new root on every call and caches nothing, so each call invokes
        /// PlaceTouchesMajuro again for every shortcut it binds. Groups start at the items with
        /// BeginGroup set: drawer, print, exchange emit, export, close form and reset pending.
        /// </summary>
        private static TorlevikUi._BaseClasses.MenuElement BuildMainMenu2()
        {
            TorlevikUi._BaseClasses.MenuElement root = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79006), StringTable.Lookup(79017), StringTable.Lookup(79034)));
            TorlevikUi._BaseClasses.MenuElement momentFixedItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79051), StringTable.Lookup(79072), StringTable.Lookup(79107)), StringTable.Lookup(79132), null, ToggleMomentFixed);
            // A true CurrentUser flag disables the item, but it still receives its AltF2 shortcut
            // and handler below.
            momentFixedItem.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(79153)]);
            momentFixedItem.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.AltF2);
            // Each shortcut is added to the item's Shortcuts and also passed, with the same item,
            // to PlaceTouchesMajuro. Change both calls together when changing a key.
            TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.AltF2, momentFixedItem);
            root.SubItems.Add(momentFixedItem);
            // Login and logoff are offered only when the site name differs from one looked-up
            // value and the options string lacks another.
            if (TorlevikUi.Globals.TorlevikNomSite != StringTable.Lookup(31724) && !TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)))
            {
                TorlevikUi._BaseClasses.MenuElement loginItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79172), StringTable.Lookup(79193), StringTable.Lookup(79224)), StringTable.Lookup(79259), null, LoginClick);
                loginItem.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.AltF3);
                TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.AltF3, loginItem);
                root.SubItems.Add(loginItem);
                // Logoff is added only when TorlevikVersion is 860 or more; below that only login
                // appears. Logoff gets no shortcut.
                if (TorlevikUi.Globals.TorlevikVersion >= 860)
                {
                    TorlevikUi._BaseClasses.MenuElement logoffItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79274), StringTable.Lookup(79297), StringTable.Lookup(79330)), StringTable.Lookup(79367), null, LogoffClick);
                    root.SubItems.Add(logoffItem);
                }
            }
            // The drawer item needs the CurrentUser flag, the IsModuleAruba check and a null
            // VirtualUI, all at once.
            if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)]) && TorlevikUi._Divers.IsModuleAruba(StringTable.Lookup(33859)) && TorlevikUi.Globals.VirtualUI == null)
            {
                TorlevikUi._BaseClasses.MenuElement drawerItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79384), StringTable.Lookup(79417), StringTable.Lookup(79448)), StringTable.Lookup(79489), null, OpenDrawerClick);
                // Because && short-circuits, the ParamPos indexer runs only after ContainsKey has
                // found the key. An empty value also leaves the item disabled.
                drawerItem.Enabled = (!Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(79518)]) && TorlevikUi.Globals.ParamPos.ContainsKey(StringTable.Lookup(48717)) && TorlevikUi.Globals.ParamPos[StringTable.Lookup(48717)] != "");
                // AltF4 is bound only to an enabled drawer item. A disabled one is still listed
                // but has no shortcut.
                if (drawerItem.Enabled)
                {
                    drawerItem.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.AltF4);
                    TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.AltF4, drawerItem);
                }
                drawerItem.BeginGroup = true;
                root.SubItems.Add(drawerItem);
            }
            // Print and preview share IsPrintPrevEnabled as their third argument. Their handlers
            // differ only in the PrintPrevEnum value they pass. Print takes a looked-up string
            // where preview takes an image from ImageFromResource.
            TorlevikUi._BaseClasses.MenuElement printItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79535), StringTable.Lookup(79550), StringTable.Lookup(79575)), StringTable.Lookup(79602), IsPrintPrevEnabled, PrintPrevTypeOneClick);
            printItem.BeginGroup = true;
            // The Keys combination is cast to eShortcut. The same form is used for P, O and W
            // below, each paired with its own PlaceTouchesMajuro call.
            printItem.Shortcuts.Add((DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Q));
            TorlevikUi.Globals.Main.PlaceTouchesMajuro((DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Q), printItem);
            TorlevikUi._BaseClasses.MenuElement previewItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79625), StringTable.Lookup(79636), StringTable.Lookup(79655)), TorlevikUi._Divers.ImageFromResource(StringTable.Lookup(79672)), IsPrintPrevEnabled, PrintPrevTypeTwoClick);
            previewItem.Shortcuts.Add((DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.P));
            TorlevikUi.Globals.Main.PlaceTouchesMajuro((DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.P), previewItem);
            root.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[]
            {
                printItem,
                previewItem
            });
            // The PDF item uses IsPrintPrevAllowed, which adds a CurrentUser flag test on top of
            // the print test.
            if (TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(34837)) && TorlevikUi.Globals.VirtualUI == null)
            {
                TorlevikUi._BaseClasses.MenuElement pdfItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79691), StringTable.Lookup(79700), StringTable.Lookup(79719)), TorlevikUi._Divers.ImageFromResource(StringTable.Lookup(79734)), IsPrintPrevAllowed, PrintPrevTypeThreeClick);
                root.SubItems.Add(pdfItem);
            }
            // This tests the same CurrentUser flag as the drawer guard, without the module or
            // VirtualUI checks. Billing can therefore appear where the drawer does not.
            if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)]))
            {
                TorlevikUi._BaseClasses.MenuElement billingItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79747), StringTable.Lookup(79778), StringTable.Lookup(79821)), "", HasBillingForPrint, RunBillingClick);
                billingItem.Shortcuts.Add((DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.O));
                TorlevikUi.Globals.Main.PlaceTouchesMajuro((DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.O), billingItem);
                root.SubItems.Add(billingItem);
            }
            // Both exchange menus are skipped entirely when VirtualUI is set.
            if (TorlevikUi.Globals.VirtualUI == null)
            {
                // The parent menus pass null for both callbacks. Each one's Enabled comes from its
                // own CurrentUser flag.
                TorlevikUi._BaseClasses.MenuElement exchangeEmitMenu = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(79862), StringTable.Lookup(79897), StringTable.Lookup(79934)), StringTable.Lookup(79967), null, null)
                {
                    BeginGroup = true,
                    Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(79992)])
                };
                // The child item is created only for an enabled parent, so a disabled parent is
                // added with no children.
                if (exchangeEmitMenu.Enabled)
                {
                    TorlevikUi._BaseClasses.MenuElement exchangeEmitItem = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(80011), "", IsExchangeEmitEnabled, OnExchangeEmitClick);
                    exchangeEmitMenu.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[]
                    {
                        exchangeEmitItem
                    });
                }
                TorlevikUi._BaseClasses.MenuElement exchangeReceiveMenu = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80054), StringTable.Lookup(80087), StringTable.Lookup(80124)), StringTable.Lookup(80159), null, null)
                {
                    Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80190)])
                };
                if (exchangeReceiveMenu.Enabled)
                {
                    // Uses the same caption lookup as the emit child but passes null as the third
                    // argument, where the emit child passes IsExchangeEmitEnabled.
                    TorlevikUi._BaseClasses.MenuElement exchangeReceiveItem = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(80011), "", null, OnExchangeReceiveClick);
                    exchangeReceiveMenu.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[]
                    {
                        exchangeReceiveItem
                    });
                }
                root.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[]
                {
                    exchangeEmitMenu,
                    exchangeReceiveMenu
                });
            }
            // Export and import take state callbacks and also have Enabled set right after
            // construction from separate CurrentUser flags.
            TorlevikUi._BaseClasses.MenuElement exportItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(27273), StringTable.Lookup(27286), StringTable.Lookup(27307)), TorlevikUi._Divers.ImageFromResource(StringTable.Lookup(80211)), IsExportEnabled, OnExportClick);
            exportItem.BeginGroup = true;
            exportItem.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80228)]);
            TorlevikUi._BaseClasses.MenuElement importItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80245), StringTable.Lookup(80258), StringTable.Lookup(80279)), TorlevikUi._Divers.ImageFromResource(StringTable.Lookup(80296)), IsImportEnabled, OnImportClick);
            importItem.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80313)]);
            root.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[]
            {
                exportItem,
                importItem
            });
            // Close form depends on HasOpenForm and close all on HasOwnedForms2. Only close form
            // gets a shortcut (Alt+W).
            TorlevikUi._BaseClasses.MenuElement closeFormItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80330), StringTable.Lookup(80341), StringTable.Lookup(11648)), "", HasOpenForm, OnCloseFormClick);
            closeFormItem.BeginGroup = true;
            closeFormItem.Shortcuts.Add((DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.W));
            TorlevikUi.Globals.Main.PlaceTouchesMajuro((DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.W), closeFormItem);
            TorlevikUi._BaseClasses.MenuElement closeAllItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80356), StringTable.Lookup(80375), StringTable.Lookup(80402)), "", HasOwnedForms2, OnCloseAllFormsClick);
            root.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[]
            {
                closeFormItem,
                closeAllItem
            });
            // CommandsOnReturn is read at build time only. If it becomes non-null later, the item
            // is not added until the menu is rebuilt.
            if (GlobalSettings.CommandsOnReturn != null)
            {
                TorlevikUi._BaseClasses.MenuElement resetPendingItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80425), StringTable.Lookup(80466), StringTable.Lookup(80515)), "", HasPending, OnResetPendingClick);
                resetPendingItem.BeginGroup = true;
                root.SubItems.Add(resetPendingItem);
            }
            return root;
        }

        /// <summary>
        /// MomentFixed equal to DateTime.MinValue means no moment is set, so a click clears a set
        /// moment or asks for a new one. The sender cast throws InvalidCastException if this
        /// handler is wired to something other than a MenuElement.
        /// </summary>
        private static void ToggleMomentFixed(object sender, EventArgs e)
        {
            TorlevikUi._BaseClasses.MenuElement item = (TorlevikUi._BaseClasses.MenuElement)sender;
            // Checked is set here from the action taken, not read from MomentFixed when the menu
            // is built.
            if (TorlevikUi.Globals.MomentFixed != DateTime.MinValue)
            {
                GlobalSettings.MainForm.MomentFixedClear();
                item.Checked = false;
                // DataSourceName chooses where the moment is shown. If it differs from the
                // looked-up value, TertiaryLabel is used, CountdownBar is laid out again and the
                // method returns; otherwise hintLabel is used.
                if (GlobalSettings.DataSourceName != StringTable.Lookup(20598))
                {
                    GlobalSettings.ItemHost.TertiaryLabel.Visible = false;
                    GlobalSettings.ItemHost.TertiaryLabel.Text = "";
                    // RecalcLayout comes after the label change so the bar is laid out with the
                    // label hidden.
                    GlobalSettings.ItemHost.CountdownBar.RecalcLayout();
                    return;
                }
                GlobalSettings.ItemHost.hintLabel.Visible = false;
                GlobalSettings.ItemHost.hintLabel.Text = "";
            }
            else
            {
                // AskDatetime's result is checked below against two sentinel values before
                // anything is changed.
                DateTime moment = TorlevikUi.Dialogs.AskDatetime(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80560), StringTable.Lookup(80585), StringTable.Lookup(80626)));
                // A DateTime.MinValue result or the year-1900 value counts as no choice:
                // MomentFixed is left unset and the item stays unchecked.
                if (moment != DateTime.MinValue && moment != new DateTime(1900, 1, 1))
                {
                    GlobalSettings.MainForm.MomentFixedSet(moment);
                    item.Checked = true;
                    if (GlobalSettings.DataSourceName != StringTable.Lookup(20598))
                    {
                        // The text is the short date, a looked-up separator, then the short time,
                        // each in the current culture's format. The other branch writes the same
                        // text to hintLabel.
                        GlobalSettings.ItemHost.TertiaryLabel.Text = moment.ToShortDateString() + StringTable.Lookup(18317) + moment.ToShortTimeString();
                        GlobalSettings.ItemHost.TertiaryLabel.Visible = true;
                        GlobalSettings.ItemHost.CountdownBar.RecalcLayout();
                        return;
                    }
                    GlobalSettings.ItemHost.hintLabel.Text = moment.ToShortDateString() + StringTable.Lookup(18317) + moment.ToShortTimeString();
                    GlobalSettings.ItemHost.hintLabel.Visible = true;
                }
            }
        }

        private static void LoginClick(object sender, EventArgs e)
        {
            // Calls Login in ReLogin mode with no checks of its own.
            GlobalSettings.MainForm.Login(TorlevikUi.LoginModeEnum.ReLogin);
        }

        private static void LogoffClick(object sender, EventArgs e)
        {
            // Calls Logoff on the main form; this item exists only when TorlevikVersion is 860 or
            // more.
            GlobalSettings.MainForm.Logoff();
        }

        private static bool IsPrintPrevEnabled(TorlevikUi._BaseClasses.MenuElement element)
        {
            // Shared by print and preview; the result comes straight from WonTopIsPrintPrev.
            return GlobalSettings.MainForm.WonTopIsPrintPrev();
        }

        private static bool HasBillingForPrint(TorlevikUi._BaseClasses.MenuElement element)
        {
            // The short-circuit keeps LastBillingForPrint from being read when EngineBillingV is
            // null.
            return TorlevikUi.Globals.EngineBillingV != null && TorlevikUi.Globals.EngineBillingV.LastBillingForPrint != null;
        }

        private static bool IsPrintPrevAllowed(TorlevikUi._BaseClasses.MenuElement element)
        {
            // Used only by the PDF item. A true CurrentUser flag blocks it even when
            // WonTopIsPrintPrev returns true.
            return !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80675)]) && GlobalSettings.MainForm.WonTopIsPrintPrev();
        }

        private static void OpenDrawerClick(object sender, EventArgs e)
        {
            // Calls Tiroir with no checks; whether the item can be used is decided by the drawer
            // item's Enabled.
            TorlevikUi.Globals.Main.Tiroir();
        }

        private static void PrintPrevTypeOneClick(object sender, EventArgs e)
        {
            // Nothing happens when WonTopForm returns null or a form that does not implement
            // IPrintableForm.
            System.Windows.Forms.Form form = GlobalSettings.MainForm.WonTopForm();
            if (form != null && form is TorlevikUi.Interfaces.IPrintableForm)
            {
                ((TorlevikUi.Interfaces.IPrintableForm)form).PrintPrev(TorlevikUi.PrintPrevEnum.Printer);
            }
        }

        private static void PrintPrevTypeTwoClick(object sender, EventArgs e)
        {
            // Same guard as the printer handler, but passes Preview.
            System.Windows.Forms.Form form = GlobalSettings.MainForm.WonTopForm();
            if (form != null && form is TorlevikUi.Interfaces.IPrintableForm)
            {
                ((TorlevikUi.Interfaces.IPrintableForm)form).PrintPrev(TorlevikUi.PrintPrevEnum.Preview);
            }
        }

        private static void RunBillingClick(object sender, EventArgs e)
        {
            // Passes a fixed looked-up string to BillingDo. Whether the item can be used is left
            // to its HasBillingForPrint callback.
            TorlevikUi.Globals.Main.BillingDo(StringTable.Lookup(80694));
        }

        private static void PrintPrevTypeThreeClick(object sender, EventArgs e)
        {
            // PDF variant, wired to the PDF item; it uses the same null and IPrintableForm guard
            // as the other two.
            System.Windows.Forms.Form form = GlobalSettings.MainForm.WonTopForm();
            if (form != null && form is TorlevikUi.Interfaces.IPrintableForm)
            {
                ((TorlevikUi.Interfaces.IPrintableForm)form).PrintPrev(TorlevikUi.PrintPrevEnum.PDF);
            }
        }
    }
}
