/*
 * Menu command handlers for the main window, all static and working through the shared
 * GlobalSettings and Globals state. IsSigAllowed and the bool predicates that take a MenuElement
 * decide whether an action may run, using the current user's data row and the owned forms. The
 * window submenu and window cycling both read GlobalSettings.ItemHost.OwnedForms and identify
 * forms by window handle; cycling also keeps the updateTicks and menuHandles fields across calls.
 * The other handlers pass fixed table strings to MainForm, open help and web pages, or build a
 * support-ticket URL from the user's row.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Web.Services;
using System.Management;
using Microsoft;
using LogicNP;
using LogicNP.CryptoLicensing;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi.Ext;
using TorlevikController;
using TorlevikComponents;
using TorlevikTunnel;
using System.Collections.Generic;
using TorlevikWM;

namespace App.Menus
{
    internal static partial class MenuBuilder
    {

        private static bool IsSigAllowed(TorlevikUi.Sig.Sig sig)
        {
            // The rights column name is the first five characters of the module enum's name plus a
            // fixed suffix; when the user table has no such column, this check is skipped and
            // access falls through to the module-specific checks.
            string rightColumn = Api.Left(sig.Module.ToString(), 5) + StringTable.Lookup(83029);
            if (TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(rightColumn))
            {
                if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[rightColumn]) == false)
                    return false;
            }
            // These module checks read their columns directly, so those columns have to exist in
            // the user row for the check to complete.
            if (sig.Module == TorlevikUi.Sig._SigEnum.SigOff)
            {
                if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)]) == false)
                    return false;
            }
            if (sig.Module == TorlevikUi.Sig._SigEnum.SigCash || sig.Module == TorlevikUi.Sig._SigEnum.SigRest || sig.Module == TorlevikUi.Sig._SigEnum.SigHosto)
            {
                if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27890)]) == false)
                    return false;
            }
            return true;
        }
        private static void PopulateWindowMenu(object sender, EventArgs e)
        {
            //Populate the submenu with window titles
            contextMenuItem.SubItems.Clear();
            // Every owned form of the item host gets exactly one entry, rebuilt from scratch on
            // each call, so closed forms drop out and new ones appear.
            foreach (Form form in GlobalSettings.ItemHost.OwnedForms) 
            {
                Bitmap icon = null;
                if (form.Icon != null) icon = form.Icon.ToBitmap();
                TorlevikUi._BaseClasses.MenuElement mi = null;
                // Only SigForm windows in Normal mode get a caption extended with a value from
                // their data row; every other form, and a SigForm in any other mode, gets just its
                // title.
                if (form is TorlevikUi.Forms.Sig.SigForm)
                {
                    TorlevikUi.Forms.Sig.SigForm sigForm = (TorlevikUi.Forms.Sig.SigForm)form;
                    if (sigForm.Mode == TorlevikUi.Forms.Sig.SigClasses.SigFormMode.Normal)
                    {
                        if (sigForm.Sig.Module == TorlevikUi.Sig._SigEnum.SigOff)
                        {
                            // For the SigOff module, the extra field is chosen by NrGamTyp: when
                            // it is above zero, one column is run through xDesign, otherwise a
                            // different column is shown raw.
                            if (TorlevikUi.Globals.NrGamTyp > 0)
                                mi = new TorlevikUi._BaseClasses.MenuElement(form.Text + StringTable.Lookup(18317) + TorlevikController.xFunctions.xDesign(sigForm.DataSourceRow[StringTable.Lookup(63538)].ToString()), icon, null, new EventHandler(ActivateWindowFromMenu));
                            else
                                mi = new TorlevikUi._BaseClasses.MenuElement(form.Text + StringTable.Lookup(18317) + sigForm.DataSourceRow[StringTable.Lookup(72684)].ToString(), icon, null, new EventHandler(ActivateWindowFromMenu));
                        }
                        else
                            mi = new TorlevikUi._BaseClasses.MenuElement(form.Text + StringTable.Lookup(18317) + sigForm.DataSourceRow[sigForm.Sig.Letter1 + StringTable.Lookup(72557)].ToString(), icon, null, new EventHandler(ActivateWindowFromMenu));
                    }
                }
                if (mi == null)
                    mi = new TorlevikUi._BaseClasses.MenuElement(form.Text, icon, null, new EventHandler(ActivateWindowFromMenu));
                // The window handle stored in Tag is what ActivateWindowFromMenu uses later to
                // find the form again.
                mi.Tag = form.Handle;
                contextMenuItem.SubItems.Add(mi);
            }
        }
        /// <summary>
        /// Ignores the element; whether a Sig may open is decided entirely by MainForm.
        /// </summary>
        private static bool CanOpenSig(TorlevikUi._BaseClasses.MenuElement element)
        {
            return GlobalSettings.MainForm.MayWeOpenASig();
        }
        private static void ShowSigFromMenu(object sender, EventArgs e)
        {
            TorlevikUi._BaseClasses.MenuElement mi = (TorlevikUi._BaseClasses.MenuElement)sender;
            // The Tag of the clicked item is passed as a string Sig key, with an empty second
            // argument.
            GlobalSettings.MainForm.ShowSig(mi.Tag.ToString(), "");
        }
        private static void OpenHistoryFirst(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowHist(StringTable.Lookup(31718));
        }
        private static void OpenHistorySecond(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowHist(StringTable.Lookup(31721));
        }
        private static void OpenHistoryThird(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowHist(StringTable.Lookup(36541));
        }
        /// <summary>
        /// Ignores the element and returns the boolean in one fixed column of the current user's
        /// row.
        /// </summary>
        private static bool IsCurrentUserEnabled(TorlevikUi._BaseClasses.MenuElement element)
        {
            return Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81081)]);
        }
        private static void OpenHistoryFourth(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowHist(StringTable.Lookup(37113));
        }
        private static void OpenTransferHistory(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowHistTransf();
        }
        private static void OpenInventoryHistory(object sender, EventArgs e)//Inventaires
        {
            GlobalSettings.MainForm.ShowHistInvent();
        }
        private static void OpenSerialRefHistoryFirst(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowHistSerRef(StringTable.Lookup(83040));
        }
        private static void OpenSerialRefHistorySecond(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowHistSerRef(StringTable.Lookup(83047));
        }
        private static bool IsPreviousWonEnabled(TorlevikUi._BaseClasses.MenuElement element)
        {
            return GlobalSettings.MainForm.WonTopIsPreviousEnabled();
        }
        private static void RunBilling(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.BillingDo(StringTable.Lookup(83054));
        }
        private static void OpenBookingSearch(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowHistSearchBookings();
        }
        private static void OpenExternalModal(object sender, EventArgs e)
        {
            GlobalSettings.MainForm.ShowExternalModalForm("", StringTable.Lookup(83077));
        }
        /// <summary>
        /// Cycling needs at least two owned forms to have somewhere else to go.
        /// </summary>
        private static bool HasMultipleOwnedForms(TorlevikUi._BaseClasses.MenuElement element)
        {
            return GlobalSettings.ItemHost.OwnedForms.Length >= 2;
        }
        private static void CycleWindowFocus(object sender, EventArgs e)
        {
            // The sum of all owned-form handles is a fingerprint of the current set of windows;
            // when it differs from the stored one in updateTicks, a form was opened or closed and
            // the list of already visited handles is dropped.
            Int64 handleSum = 0;
            foreach (Form form in GlobalSettings.ItemHost.OwnedForms)
            {
                handleSum = handleSum + (int)form.Handle;
            }
            if (updateTicks != handleSum)
            {
                menuHandles = new List<IntPtr>();
                updateTicks = handleSum;
            }
            Form topForm = GlobalSettings.MainForm.WonTopForm();
            if (topForm != null)
            {
                // A new cycle starts by recording the current top form as visited, so it becomes
                // the wrap-around target.
                if (menuHandles.Count == 0) menuHandles.Add(topForm.Handle);
                bool searching = true;
                IntPtr handle = GetNextVisibleWindow(topForm.Handle);
                // Walks down the z-order from the top form, skipping handles already visited in
                // this cycle; the first unvisited owned form is recorded and brought to the front.
                // Example with A on top, then B, then C: the first call records A and brings B to
                // the front; the second call skips A and brings C; on the third, B and A are
                // already visited, the walk reaches zero, and the code returns to A and resets the
                // list.
                do
                {
                    if (handle != IntPtr.Zero)
                    {
                        if (menuHandles.Contains(handle))
                            handle = GetNextVisibleWindow(handle);
                        else
                        {
                            searching = false;
                            menuHandles.Add(handle);
                        }
                    }
                    else if (handle == IntPtr.Zero)
                    {
                        // At the end of the z-order the cycle wraps to the first recorded handle
                        // and starts a fresh visited list.
                        searching = false;
                        if (menuHandles.Count > 0)
                            handle = menuHandles[0];
                        menuHandles = new List<IntPtr>();
                    }
                } while (searching);
                if (handle != IntPtr.Zero)
                {
                    Form nextForm = FindOwnedFormByHandle(handle);
                    nextForm.BringToFront();
                }
            }
        }
        /// <summary>
        /// Steps through following windows with WMdll.GetNextWindow and returns the first one that
        /// is an owned form of the item host. It returns IntPtr.Zero once the chain reaches the
        /// item host itself or no window is left.
        /// </summary>
        private static IntPtr GetNextVisibleWindow(IntPtr handle)
        {
            bool searching = true;
            IntPtr value = TorlevikWM.WMdll.GetNextWindow(handle, 2);
            do
            {
                // Each handle examined is written to the console.
                Console.WriteLine(value.ToString());
                if (value == GlobalSettings.ItemHost.Handle || value == IntPtr.Zero)
                    return IntPtr.Zero;
                if (FindOwnedFormByHandle(value) != null)
                    return value;
                value = TorlevikWM.WMdll.GetNextWindow(value, 2);
            } while (searching);
            return value;
        }
        /// <summary>
        /// Linear search over owned forms; null means the handle does not belong to any of them.
        /// </summary>
        private static Form FindOwnedFormByHandle(IntPtr handle)
        {
            //Recherche la form concernée
            foreach (Form form in GlobalSettings.ItemHost.OwnedForms)
            {
                if (form.Handle == handle)
                    return form;
            }
            return null;
        }

        /// <summary>
        /// Only forms derived from the two base form classes are minimized; any other open form
        /// keeps its state.
        /// </summary>
        private static void MinimizeBaseForms(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is TorlevikUi._BaseClasses.BaseForm || form is TorlevikUi._BaseClasses.BaseForm2007)
                    form.WindowState = FormWindowState.Minimized;
            }
        }
        private static string GetManualPath()
        {
            // French gets its own manual file under MainDir; every other language gets the second
            // one.
            if (TorlevikUi.Globals.Langue == ApiLangues.Francais)
                return TorlevikUi.Globals.MainDir + StringTable.Lookup(83160);
            else
                return TorlevikUi.Globals.MainDir + StringTable.Lookup(83191);
        }
        private static bool HasOwnedForms(TorlevikUi._BaseClasses.MenuElement element)
        {
            return GlobalSettings.ItemHost.OwnedForms.Length > 0;
        }
        private static void ActivateWindowFromMenu(object sender, EventArgs e)
        {
            TorlevikUi._BaseClasses.MenuElement mi = (TorlevikUi._BaseClasses.MenuElement)sender;
            // Tag holds the handle set in PopulateWindowMenu; if that form has since closed, the
            // lookup returns null and the click does nothing.
            Form form = FindOwnedFormByHandle((IntPtr)mi.Tag);
            if (form != null)
            {
                // A minimized form is restored first, because BringToFront alone would leave it
                // minimized.
                if (form.WindowState == FormWindowState.Minimized)
                    form.WindowState = FormWindowState.Normal;
                form.BringToFront();
            }
        }
        private static void OpenManual(object sender, EventArgs e)
        {
            // The Process object is disposed right away; this releases only the handle held by
            // this program and does not stop the opened manual.
            using (Process process = Process.Start(GetManualPath())) { }
        }
        private static void OpenWebSite(object sender, EventArgs e)
        {
            // German and French each have their own address; all other languages use the third
            // one.
            if (TorlevikUi.Globals.Langue == ApiLangues.Deutsch)
                Api.WebNavigate(StringTable.Lookup(83212));
            else if (TorlevikUi.Globals.Langue == ApiLangues.Francais)
                Api.WebNavigate(StringTable.Lookup(83352));
            else
                Api.WebNavigate(StringTable.Lookup(83486));
        }
        private static void ShowInfoForm(object sender, EventArgs e)
        {
            // The item host's position and size are passed so the info form can place itself
            // relative to the main window.
            TorlevikUi.Forms.Other.InfoFormStatic.Show(GlobalSettings.PrimaryText, TorlevikUi.Globals.TorlevikNomUtil, TorlevikUi.Globals.Style, GlobalSettings.ItemHost.Left, GlobalSettings.ItemHost.Top, GlobalSettings.ItemHost.Width, GlobalSettings.ItemHost.Height, 0, 999);
        }
        private static void SendTicketEmail(object sender, EventArgs e)
        {
            string loginColumn = StringTable.Lookup(83630);
            string mailColumn = StringTable.Lookup(83729);
            // A ticket needs a non-empty login column; otherwise a stop dialog is shown and
            // nothing is opened.
            if (TorlevikUi.Globals.CurrentUser[loginColumn].ToString() == "")
            {
                Dialogs.Stop(StringTable.Lookup(83645) + _Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(83674), StringTable.Lookup(83693), StringTable.Lookup(83710)) + StringTable.Lookup(19734));
                return;
            }
            // The mail column must be non-empty and pass CheckEmail; an empty value is caught
            // before CheckEmail is called.
            if (TorlevikUi.Globals.CurrentUser[mailColumn].ToString() == "" || ZallarelSmtp.Smtp.CheckEmail(TorlevikUi.Globals.CurrentUser[mailColumn].ToString()) == false)
            {
                Dialogs.Stop(StringTable.Lookup(83746) + _Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(83781), StringTable.Lookup(83812), StringTable.Lookup(83843)));
                return;
            }
            string urlFormat = StringTable.Lookup(83878);
            // The format string takes six arguments in this order: ticketing id, primary text, an
            // Xsha1 value over the ticketing id wrapped in two fixed strings, the URL-encoded
            // login, the URL-encoded mail and Api.Ident().
            string ticketUrl = String.Format(urlFormat, TorlevikUi.Globals.IdTicketing, GlobalSettings.PrimaryText, Api.Xsha1(StringTable.Lookup(84098) + TorlevikUi.Globals.IdTicketing + StringTable.Lookup(84105)), Api.XencodeUrl(TorlevikUi.Globals.CurrentUser[loginColumn].ToString()), Api.XencodeUrl(TorlevikUi.Globals.CurrentUser[mailColumn].ToString()), Api.Ident());
            Api.WebNavigate(ticketUrl);

        }
    }
}
