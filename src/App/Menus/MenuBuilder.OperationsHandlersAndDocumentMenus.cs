/*
 * Click handlers for the main menu that forward to forms, billing, gescom and inventory
 * procedures, plus a builder for one document-kind menu. Most handlers read only the clicked
 * MenuElement, whose Tag carries the parameter: an integer, a suffix for a command string, an
 * HT/TTC selector or a form mode. BuildDocumentMenu checks the current user's right for the kind
 * and queries the server for document codes. It then lays out one slot per sort order as a
 * disabled entry, a single entry, a submenu or a prompted group entry, depending on how many codes
 * the slot has. Document entries carry kind, sort order and code in their Tag for
 * HandleBillingClick or HandlePromptedBillingClick, and entries with a shortcut are registered
 * through Globals.Main.PlaceTouchesMajuro.
 */
using System;
using System.Data;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using DevComponents.DotNetBar;
using System.Windows.Forms;
using System.Text;
using TorlevikComponents.Layout.Grid;
using TorlevikComponents.Grid;
using System.Collections.Generic;
using TorlevikComponents;
using System.Linq;

namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        private static void OpenMcdForm(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Mcd.McdForm.ShowStatic();
        }

        private static void RunReportingDocumGlobal(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ReportingDocumGlobal();
        }

        private static void RunReportingDo(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ReportingDo(StringTable.Lookup(35762), null);
        }

        private static void OpenIstatDataFormFirstMode(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Istat.IstatDataForm.ShowStatic(TorlevikUi.Forms.Istat.IstatDataForm.IntrastatEnum.Important);
        }

        private static void OpenIstatDataFormSecondMode(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Istat.IstatDataForm.ShowStatic(TorlevikUi.Forms.Istat.IstatDataForm.IntrastatEnum.Expedition);
        }

        private static void RunFirstBillingOperation(object sender, EventArgs e)
        {
            Globals.Main.BillingDo(StringTable.Lookup(35777));
        }

        private static void RunSecondBillingOperation(object sender, EventArgs e)
        {
            Globals.Main.BillingDo(StringTable.Lookup(35812));
        }

        private static void OnShowTransferNew(object sender, EventArgs e)
        {
            // The sender is cast without a check, so this handler must be attached only to
            // MenuElement items; Convert.ToInt32 turns a null Tag into 0.
            MenuElement item = (MenuElement)sender;
            GlobalSettings.MainForm.ShowTransferNew(Convert.ToInt32(((BaseItem)item).Tag));
        }

        private static void OnInventoryActionClick(object sender, EventArgs e)
        {
            MenuElement item = (MenuElement)sender;
            int action = Convert.ToInt32(item.Tag);
            // Tag 9 runs the quick reset and never opens the inventory form; every other value,
            // including 0 from a null Tag, is passed to ShowInventoryNew as the action number.
            if (action != 9)
            {
                GlobalSettings.MainForm.ShowInventoryNew(action);
            }
            else
            {
                TorlevikUi.Forms.Inventory.InventoryProcedures.Procedures.InventoryQuickReset();
            }
        }

        private static void OpenGescomCashStateForm(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Gescom.GescomCashStateForm.ShowStatic();
        }

        private static void OpenGescomCashStatusForm(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Gescom.GescomCashStatusForm.ShowStatic();
        }

        private static void RunGescomTaggedPrimary(object sender, EventArgs e)
        {
            MenuElement item = (MenuElement)sender;
            // The Tag text is appended directly to the looked-up command prefix, so a Tag of 3
            // sends that prefix followed by "3"; the secondary and tertiary handlers follow the
            // same pattern with their own prefixes.
            GlobalSettings.MainForm.GescomDo(StringTable.Lookup(35845) + ((BaseItem)item).Tag.ToString());
        }

        private static void RunGescomTaggedSecondary(object sender, EventArgs e)
        {
            MenuElement item = (MenuElement)sender;
            GlobalSettings.MainForm.GescomDo(StringTable.Lookup(35862) + ((BaseItem)item).Tag.ToString());
        }

        private static void OnEncashmentsFull(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Gescom.GescomProcedures.Procedures.EncashmentsFull();
        }

        private static void OnEncashmentsSummary(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Gescom.GescomProcedures.Procedures.EncashmentsSummary();
        }

        private static void RunGescomTaggedTertiary(object sender, EventArgs e)
        {
            MenuElement item = (MenuElement)sender;
            GlobalSettings.MainForm.GescomDo(StringTable.Lookup(35881) + ((BaseItem)item).Tag.ToString());
        }

        private static void OpenGescomRestockForm(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Gescom.GescomRestockForm.ShowStatic();
        }

        private static void RunThirdBillingOperation(object sender, EventArgs e)
        {
            Globals.Main.BillingDo(StringTable.Lookup(35900));
        }

        private static bool IsTopCountermarkWon(MenuElement item)
        {
            // The result comes from Globals.Main alone; the item argument does not affect it.
            return Globals.Main.WonTopIsCountermark();
        }

        private static void RunFourthBillingOperation(object sender, EventArgs e)
        {
            Globals.Main.BillingDo(StringTable.Lookup(35923));
        }

        private static void OnDeliveriesInvoicing(object sender, EventArgs e)
        {
            MenuElement item = (MenuElement)sender;
            // The Tag is compared with the same string BuildDocumentMenu uses for its first kind:
            // a match selects HT, and any other text selects TTC. SubscriptionsGeneration and
            // SubscriptionsMaintenance below use the identical rule.
            TorlevikUi.Forms.Gescom.GescomProcedures.Procedures.DeliveriesInvoicing(item.Tag.ToString() == StringTable.Lookup(31718) ? TorlevikUi.Engine.Gescom.Billing.TypeVAEnum.HT : TorlevikUi.Engine.Gescom.Billing.TypeVAEnum.TTC);
        }

        private static void OnSubscriptionsGeneration(object sender, EventArgs e)
        {
            MenuElement item = (MenuElement)sender;
            TorlevikUi.Forms.Gescom.GescomProcedures.Procedures.SubscriptionsGeneration(item.Tag.ToString() == StringTable.Lookup(31718) ? TorlevikUi.Engine.Gescom.Billing.TypeVAEnum.HT : TorlevikUi.Engine.Gescom.Billing.TypeVAEnum.TTC);
        }

        private static void OnSubscriptionsMaintenance(object sender, EventArgs e)
        {
            MenuElement item = (MenuElement)sender;
            TorlevikUi.Forms.Gescom.GescomProcedures.Procedures.SubscriptionsMaintenance(item.Tag.ToString() == StringTable.Lookup(31718) ? TorlevikUi.Engine.Gescom.Billing.TypeVAEnum.HT : TorlevikUi.Engine.Gescom.Billing.TypeVAEnum.TTC);
        }

        private static void OnOrdersDelivery(object sender, EventArgs e)
        {
            // Unlike the tag-driven handlers, this one always passes HT, and
            // OnPreparationsOrdering always passes TTC, whatever the clicked item's Tag holds.
            TorlevikUi.Forms.Gescom.GescomProcedures.Procedures.OrdersDelivery(TorlevikUi.Engine.Gescom.Billing.TypeVAEnum.HT);
        }

        private static void OnCountermarksGeneration(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Gescom.GescomProcedures.Procedures.CountermarksGeneration();
        }

        private static void OnPreparationsOrdering(object sender, EventArgs e)
        {
            TorlevikUi.Forms.Gescom.GescomProcedures.Procedures.PreparationsOrdering(TorlevikUi.Engine.Gescom.Billing.TypeVAEnum.TTC);
        }

        private static void RunGescomFixedActionOne(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.GescomDo(StringTable.Lookup(35944));
        }

        private static void RunGescomFixedActionTwo(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.GescomDo(StringTable.Lookup(35973));
        }

        private static void OpenGescomCashOpeningClosingForm(object sender, EventArgs e)
        {
            MenuElement item = (MenuElement)sender;
            // The Tag is unboxed directly into the enum, so it must hold the mode value itself; a
            // string such as the mode's name would make the cast throw.
            TorlevikUi.Forms.Gescom.GescomCashOpeningClosingForm.GescomCashOpeningClosingEnum mode = (TorlevikUi.Forms.Gescom.GescomCashOpeningClosingForm.GescomCashOpeningClosingEnum)item.Tag;
            TorlevikUi.Forms.Gescom.GescomCashOpeningClosingForm.ShowStatic(mode);
        }

        /// <summary>
        /// Always returns a menu, never null: it is disabled and empty when the user lacks the
        /// right, and enabled but empty when the query returns no table.
        /// </summary>
        private static MenuElement BuildDocumentMenu(string kind)
        {
            MenuElement menu;
            // The title is chosen per kind from a three-language triple through Iif_langue; any
            // kind matching neither of the first two strings gets the third title.
            if (kind == StringTable.Lookup(31718))
            {
                menu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31677), StringTable.Lookup(31688), StringTable.Lookup(31705)));
            }
            else if (kind == StringTable.Lookup(31721))
            {
                menu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30415), StringTable.Lookup(30434), StringTable.Lookup(30451)));
            }
            else
            {
                menu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(36010), StringTable.Lookup(36031), StringTable.Lookup(36010)));
            }

            // The first kind reads one user column and every other kind reads a second one. A
            // false value ends the build with a disabled, empty menu before any server query.
            if (!Convert.ToBoolean(Globals.CurrentUser[kind == StringTable.Lookup(31718) ? StringTable.Lookup(32841) : StringTable.Lookup(32856)]))
            {
                menu.Enabled = false;
                return menu;
            }

            // The middle clause is added only when that user field is non-empty, and the field's
            // text goes into the format string itself, while the five values below are substituted
            // by string.Format.
            string queryFormat = StringTable.Lookup(36050) +
                TorlevikApi.Api.Iif(Globals.CurrentUser[StringTable.Lookup(36366)].ToString() != "", StringTable.Lookup(36385) + Globals.CurrentUser[StringTable.Lookup(36366)].ToString() + StringTable.Lookup(36438), "") +
                StringTable.Lookup(36449);
            // Each index must match a numbered placeholder in the format. Index 3 is 1 for the
            // first kind and 2 otherwise, and index 4 is 1 only for the kind that is also limited
            // to four slots below. Index 2 is empty when the parameter is empty; otherwise it
            // wraps the parameter value between two looked-up fragments.
            object[] queryArgs = new object[5];
            queryArgs[0] = GlobalSettings.PrimaryText;
            queryArgs[1] = Globals.CurrentUser[StringTable.Lookup(36496)];
            queryArgs[2] = Globals.Params[StringTable.Lookup(36509)] == "" ? "" : StringTable.Lookup(36530) + Globals.Params[StringTable.Lookup(36509)] + StringTable.Lookup(19773);
            queryArgs[3] = kind == StringTable.Lookup(31718) ? 1 : 2;
            queryArgs[4] = kind == StringTable.Lookup(36541) ? 1 : 0;
            string query = string.Format(queryFormat, queryArgs);
            DataSet data = TorlevikApi.Api.Zselect(GlobalSettings.ServerAddress, query);
            // Without data no slots are added, but the menu is still returned enabled.
            if (data == null || data.Tables.Count == 0)
            {
                return menu;
            }

            // The conditional binds looser than the addition, so the bound is 4 for the kind
            // tested with Lookup(36541), and otherwise 5, or 6 when the option is present. With
            // the option on, positions run from 1 to 6.
            List<int> positions = new List<int>();
            int counter = 1;
            while (counter <= (kind == StringTable.Lookup(36541) ? 4 : 5 + (Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)) ? 1 : 0)))
            {
                positions.Add(counter);
                counter++;
            }

            // From version 850 up, kinds other than the Lookup(36541) one also get position 7,
            // unless the Lookup(31735) option is set or the site name matches Lookup(31724).
            if (Globals.TorlevikVersion >= 850)
            {
                if (kind != StringTable.Lookup(36541))
                {
                    if (!Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)) && Globals.TorlevikNomSite != StringTable.Lookup(31724))
                    {
                        positions.Add(7);
                    }
                }
            }
            foreach (int position in positions)
            {
                // Positions 1 to 4 map in reverse to sort orders 4, 3, 2, 1, and 5 and above keep
                // their value. Positions 1,2,3,4,5,7 are therefore processed as sort orders
                // 4,3,2,1,5,7, which is the order the items appear in the menu.
                int sortOrder;
                if (position > 4)
                {
                    sortOrder = position;
                }
                else
                {
                    sortOrder = 5 - position;
                }

                // On the site matching Lookup(31724), sort orders 2 and 3 are left out entirely,
                // not even shown disabled.
                if (Globals.TorlevikNomSite == StringTable.Lookup(31724) && sortOrder > 1 && sortOrder < 4)
                {
                    continue;
                }

                // With this option set, only sort orders 3, 4 and 5 remain, so slots 6 and 7 are
                // skipped even when they were generated.
                if (Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)) && sortOrder != 3 && sortOrder != 4 && sortOrder != 5)
                {
                    continue;
                }

                // Each slot's rows come from the single result table, filtered by appending the
                // sort order to a looked-up filter prefix.
                DataRow[] rows = data.Tables[0].Select(StringTable.Lookup(36544) + sortOrder.ToString());
                // The grouped form applies only when the threshold parameter exists, parses to a
                // positive integer and is exceeded by the row count. With a threshold of 3, five
                // rows give one prompted entry, while three rows fall through to the ordinary
                // submenu below.
                if (rows.Length > 1)
                {
                    if (Globals.Params.ContainsKey(StringTable.Lookup(36555)))
                    {
                        if (TorlevikApi.Api.ValSafeInt(Globals.Params[StringTable.Lookup(36555)]) > 0)
                        {
                            if (rows.Length > TorlevikApi.Api.ValSafeInt(Globals.Params[StringTable.Lookup(36555)]))
                            {
                                MenuElement groupItem =
                                    new MenuElement(TorlevikController.xFunctions.xLibTypeDoc(kind, sortOrder, Globals.Langue),
                                    FormatSlotKey(kind, sortOrder), null,
                                    new EventHandler(HandlePromptedBillingClick)
                                );
                                // The builder starts with a separator, and each code and title is
                                // appended followed by that separator, so
                                // HandlePromptedBillingClick receives kind, sort order and the
                                // whole code list in one Tag string.
                                StringBuilder codes = new StringBuilder(StringTable.Lookup(36576));
                                foreach (DataRow row in rows)
                                {
                                    codes.Append(row[StringTable.Lookup(36579)].ToString() + row[StringTable.Lookup(29423)].ToString() + StringTable.Lookup(36576));
                                }

                                groupItem.Tag = kind + sortOrder.ToString() + codes.ToString();
                                groupItem.BeginGroup = position > 4;
                                menu.SubItems.Add(groupItem);
                                // The grouped entry gets no shortcut of its own. Instead, each row
                                // with a recognised shortcut registers a separate MenuElement,
                                // tagged like a single entry, so the key still opens that exact
                                // code. The same filter is applied again to the same table and
                                // yields the same rows.
                                foreach (DataRow shortcutRow in data.Tables[0].Select(StringTable.Lookup(36544) + sortOrder.ToString()))
                                {
                                    eShortcut shortcut = _Divers.ToShortcut(shortcutRow[StringTable.Lookup(36594)].ToString().TrimEnd());
                                    if (shortcut != eShortcut.None)
                                    {
                                        MenuElement shortcutItem = new MenuElement(TorlevikController.xFunctions.xLibTypeDoc(kind, sortOrder, Globals.Langue), "", null, new EventHandler(HandleBillingClick), true);
                                        shortcutItem.Tag = kind + sortOrder.ToString() + shortcutRow[StringTable.Lookup(36579)].ToString().TrimEnd();
                                        Globals.Main.PlaceTouchesMajuro(shortcut, shortcutItem);
                                    }
                                }
                                // Skips the row-count branches below, which would otherwise add a
                                // second entry for this slot.
                                continue;
                            }
                        }
                    }
                }

                // A slot with no codes is still shown, disabled, so every generated slot keeps its
                // place in the menu.
                if (rows.Length == 0)
                {
                    MenuElement emptyItem = new MenuElement(TorlevikController.xFunctions.xLibTypeDoc(kind, sortOrder, Globals.Langue), FormatSlotKey(kind, sortOrder), null, null);
                    emptyItem.Enabled = false;
                    emptyItem.BeginGroup = position > 4;
                    menu.SubItems.Add(emptyItem);
                }
                else if (rows.Length == 1)
                {
                    // The Tag, made of kind, sort order and trimmed code, is what the click
                    // handler gets; the row's shortcut text is converted and registered only when
                    // the item reports itself enabled.
                    MenuElement singleItem = new MenuElement(TorlevikController.xFunctions.xLibTypeDoc(kind, sortOrder, Globals.Langue), FormatSlotKey(kind, sortOrder), null, new EventHandler(HandleBillingClick));
                    singleItem.Tag = kind + sortOrder.ToString() + rows[0][StringTable.Lookup(36579)].ToString().TrimEnd();
                    singleItem.BeginGroup = position > 4;
                    if (singleItem.Enabled)
                    {
                        Globals.Main.PlaceTouchesMajuro(_Divers.ToShortcut(rows[0][StringTable.Lookup(36594)].ToString().TrimEnd()), singleItem);
                    }

                    menu.SubItems.Add(singleItem);
                }
                else
                {
                    // Several codes at or below the threshold become a submenu with no handler of
                    // its own. Each child shows its code and, when one exists, the title after a
                    // separator, and carries the same kind, sort order and code Tag as a single
                    // entry.
                    MenuElement listItem = new MenuElement(TorlevikController.xFunctions.xLibTypeDoc(kind, sortOrder, Globals.Langue), FormatSlotKey(kind, sortOrder), null, null);
                    if (listItem.Enabled)
                    {
                        foreach (DataRow row in rows)
                        {
                            string title = row[StringTable.Lookup(29423)].ToString().TrimEnd();
                            MenuElement rowItem = new MenuElement(row[StringTable.Lookup(36579)].ToString().TrimEnd() + (title == "" ? "" : StringTable.Lookup(36613) + title), "", null, new EventHandler(HandleBillingClick));
                            rowItem.Tag = kind + sortOrder.ToString() + row[StringTable.Lookup(36579)].ToString().TrimEnd();
                            if (rowItem.Enabled)
                            {
                                Globals.Main.PlaceTouchesMajuro(_Divers.ToShortcut(row[StringTable.Lookup(36594)].ToString().TrimEnd()), rowItem);
                            }

                            listItem.SubItems.Add(rowItem);
                        }
                    }

                    // Slots 5 and above each begin a new group, which sets them apart from the
                    // reversed first four.
                    listItem.BeginGroup = position > 4;
                    menu.SubItems.Add(listItem);
                }
            }

            return menu;
        }
    }
}
