/*
 * File menu enable checks and click handlers, all acting on the form returned by
 * GlobalSettings.MainForm.WonTopForm(). Each predicate taking a MenuElement decides whether a menu
 * item is enabled, and the matching click handler acts on the same top form. For export and
 * import, the predicate and handler test the same types in the same order: first the menu
 * interface, then SigForm. Close-all works on ItemHost.OwnedForms, and reset-pending runs the
 * stored GlobalSettings.CommandsOnReturn and then clears it.
 */
#pragma warning disable 1591
using System;

// ReSharper disable once CheckNamespace
namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        private static bool IsExportEnabled(TorlevikUi._BaseClasses.MenuElement element)
        {
            // If the current user's value under a key from StringTable converts to true, export is
            // disabled whatever form is on top.
            if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80228)])) return false;
            var form = GlobalSettings.MainForm.WonTopForm();
            if (form == null) return false;
            if (form is TorlevikUi.Interfaces.IFileMenuExport) return true;
            // A SigForm without the export interface can export only in Modification mode while
            // its ButtonFiltrer is hidden. In any other mode it returns false.
            if (form is TorlevikUi.Forms.Sig.SigForm)
            {
                var sigForm = (TorlevikUi.Forms.Sig.SigForm) form;
                if (sigForm.Mode == TorlevikUi.Forms.Sig.SigClasses.SigFormMode.Modification) return !sigForm.ButtonFiltrer.Visible;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Whether exchange emit is enabled is left entirely to MainForm.
        /// </summary>
        private static bool IsExchangeEmitEnabled(TorlevikUi._BaseClasses.MenuElement element)
        {
            return GlobalSettings.MainForm.WonTopIsExchangeEmit();
        }

        private static void OnExportClick(object sender, EventArgs e)
        {
            var form = GlobalSettings.MainForm.WonTopForm();
            if (form != null)
                if (form is TorlevikUi.Interfaces.IFileMenuExport)
                {
                    ((TorlevikUi.Interfaces.IFileMenuExport) form).FileMenuExport();
                    // Returning here keeps a form that both implements the interface and is a
                    // SigForm from also running SigForm.Export.
                    return;
                }
            if (form != null && form is TorlevikUi.Forms.Sig.SigForm)
                ((TorlevikUi.Forms.Sig.SigForm) form).Export();
        }

        /// <summary>
        /// The menu does nothing if the top form lacks IExchangeEmit.
        /// </summary>
        private static void OnExchangeEmitClick(object sender, EventArgs e)
        {
            var form = GlobalSettings.MainForm.WonTopForm();
            if (form != null)
                if (form is TorlevikUi.Interfaces.IExchangeEmit)
                    ((TorlevikUi.Interfaces.IExchangeEmit) form).ExchangeEmit();
        }

        private static void OnExchangeReceiveClick(object sender, EventArgs e)
        {
            // Receiving does not depend on which form is on top.
            TorlevikUi._Divers.ExchangeReceive();
        }

        private static bool IsImportEnabled(TorlevikUi._BaseClasses.MenuElement element)
        {
            // This is the same gate as export, read under a different lookup key.
            if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80313)])) return false;
            var form = GlobalSettings.MainForm.WonTopForm();
            if (form == null) return false;
            if (form is TorlevikUi.Interfaces.IFileMenuImport) return true;
            if (form is TorlevikUi.Forms.Sig.SigForm)
            {
                var sigForm = (TorlevikUi.Forms.Sig.SigForm) form;
                if (sigForm.Mode == TorlevikUi.Forms.Sig.SigClasses.SigFormMode.Modification) return !sigForm.ButtonFiltrer.Visible;
                return false;
            }
            return false;
        }

        private static void OnImportClick(object sender, EventArgs e)
        {
            var form = GlobalSettings.MainForm.WonTopForm();
            if (form != null)
                if (form is TorlevikUi.Interfaces.IFileMenuImport)
                {
                    ((TorlevikUi.Interfaces.IFileMenuImport) form).FileMenuImport();
                    return;
                }
            if (form != null && form is TorlevikUi.Forms.Sig.SigForm)
                ((TorlevikUi.Forms.Sig.SigForm) form).Import();
        }

        /// <summary>
        /// This enables the close item only while some form is on top.
        /// </summary>
        private static bool HasOpenForm(TorlevikUi._BaseClasses.MenuElement element)
        {
            return GlobalSettings.MainForm.WonTopForm() != null;
        }

        private static void OnCloseFormClick(object sender, EventArgs e)
        {
            var form = GlobalSettings.MainForm.WonTopForm();
            if (form != null) form.Close();
        }

        /// <summary>
        /// This enables close-all while ItemHost owns at least one form.
        /// </summary>
        private static bool HasOwnedForms2(TorlevikUi._BaseClasses.MenuElement element)
        {
            return GlobalSettings.ItemHost.OwnedForms.Length > 0;
        }

        internal static void OnCloseAllFormsClick(object sender, EventArgs e)
        {
            // The loop walks a separate list, so forms dropping out of OwnedForms as they close do
            // not change the sequence being iterated.
            var forms = new System.Collections.Generic.List<System.Windows.Forms.Form>(GlobalSettings.ItemHost.OwnedForms);
            foreach (var form in forms)
            {
                form.BringToFront();
                form.Close();
            }
        }

        private static void OnResetPendingClick(object sender, EventArgs e)
        {
            // The commands run in the reference dossier first. Nulling them afterwards makes
            // HasPending return false, which disables this item.
            Localizer.RunCommandsInDossier(GlobalSettings.ReferenceDossierCode, GlobalSettings.CommandsOnReturn, null);
            GlobalSettings.CommandsOnReturn = null;
        }

        private static bool HasPending(TorlevikUi._BaseClasses.MenuElement element)
        {
            return GlobalSettings.CommandsOnReturn != null;
        }

        private static void OnRefreshClick(object sender, EventArgs e)
        {
            // Refresh only calls the availability check and ignores its return value.
            CryptorHelper.IsAvailable();
        }
    }
}
