using System;
using System.IO;
using System.Windows.Forms;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using Mss = TorlevikUi.Sig;

namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        // The Extra menu, shown to the users who have the right to it (MenuBuilder.TouchesMajuro): the tools of
        // MenuBuilder.ExtraMenuTools.cs and MenuBuilder.ExtraMenuHandlers.cs and the dossier maintenance commands of MenuActions. ClearMenu finds
        // it by its name, with UpdateParamToggleState on its PopupShowing and the Allowances item by its name.
        private static MenuElement BuildExtraMenu()
        {
            MenuElement menu = new MenuElement(_Divers.Iif_langue(Globals.Langue, "E&xtra", "E&xtra", "E&xtra"));
            menu.Name = StringTable.Lookup(36792);
            menu.PopupShowing += new EventHandler(UpdateParamToggleState);

            AddSigItems(ExtraSubMenu(menu, "Change a code", "Code wijzigen", "Changer un code"), OnSigChangeCodeClick, true);
            AddSigItems(ExtraSubMenu(menu, "Default values", "Standaardwaarden", "Valeurs par défaut"), OnSigDefaultClick, false);
            AddSigItems(ExtraSubMenu(menu, "List settings", "Lijstinstellingen", "Paramètres des listes"), OnSigParamClick, false);
            AddSigItems(ExtraSubMenu(menu, "Cancellation settings", "Annuleringsinstellingen", "Paramètres d'annulation"), OnSigParamAnnulClick, false);
            ExtraItem(menu, "Reset the list layouts", "Lijstschikkingen herstellen", "Réinitialiser les listes", OnResetSigsClick);

            ExtraItem(menu, "Parameter list", "Parameterlijst", "Liste des paramètres", ShowSqlDataView).BeginGroup = true;
            ExtraItem(menu, "Reporting", "Rapportering", "Reporting", OnReportingClick);
            ExtraItem(menu, "Modify the layout", "Schikking wijzigen", "Modifier la disposition", OnModifyLayoutClick, IsTopFormMovable);
            ExtraItem(menu, "Prompt editor", "Prompteditor", "Éditeur d'invites", OnExternalLinkClick);
            ExtraItem(menu, "Help texts", "Helpteksten", "Textes d'aide", ShowExternalHelpForm);
            ExtraItem(menu, "External reports", "Externe rapporten", "Rapports externes", ShowExternalReportForm);
            ExtraItem(menu, "Support files", "Supportbestanden", "Fichiers du support", ShowSqlFileViewer);
            ExtraItem(menu, "RIS", "RIS", "RIS", OnRisClick);
            ExtraItem(menu, "Send a test e-mail", "Testmail versturen", "Envoyer un e-mail de test", SendMailToAddress);
            ExtraItem(menu, "Tunnel definition", "Tunneldefinitie", "Définition du tunnel", ShowModalDialog);

            // USB device: its name to the clipboard (no Tag), or into the setting of a point of sale (Tag = the key
            // that ExternalAppHost reads to start that device).
            MenuElement usb = ExtraSubMenu(menu, "USB device", "USB-toestel", "Appareil USB");
            usb.Enabled = Globals.VirtualUI == null;
            ExtraItem(usb, "Copy the name", "Naam kopiëren", "Copier le nom", OnCopyUsbDeviceClick);
            for (int pos = 1; pos <= 99; pos++)
            {
                string name = StringTable.Lookup(766361) + pos.ToString();
                if (Globals.ParamPos.ContainsKey(StringTable.Lookup(766368) + name))
                {
                    ExtraItem(usb, name, name, name, OnCopyUsbDeviceClick).Tag = StringTable.Lookup(766368) + name;
                }
            }

            MenuElement jobs = ExtraSubMenu(menu, "Jobs", "Jobs", "Jobs");
            jobs.Enabled = Globals.MainJobs != null;
            ExtraItem(jobs, "Create the jobs id", "Jobs-id aanmaken", "Créer l'identifiant des jobs", CreateMainJobsId);
            ExtraItem(jobs, "Create the manifest", "Manifest aanmaken", "Créer le manifeste", CreateJobsManifest);
            ExtraItem(jobs, "Jobs editor", "Jobs-editor", "Éditeur de jobs", ShowJobsEditor);
            ExtraItem(jobs, "Open a jobs file", "Jobsbestand openen", "Ouvrir un fichier de jobs", OpenJobsFromFile);
            ExtraItem(jobs, "Run the jobs", "Jobs uitvoeren", "Exécuter les jobs", RunJobsManually);

            MenuElement allowances = ExtraItem(menu, "Allowances", "Kortingen", "Remises", ShowAllowances);
            allowances.Name = StringTable.Lookup(37635);
            allowances.BeginGroup = true;
            ExtraItem(menu, "Purchase footer allowances", "Voetkortingen aankoop", "Remises de pied achat", ShowAllowancesFooters).Enabled =
                Globals.TorlevikVersion >= 850 && Globals.Params.ContainsKey(StringTable.Lookup(37595)) && Globals.Params[StringTable.Lookup(37595)] == StringTable.Lookup(18558);
            ExtraItem(menu, "Update lines by date", "Lijnen bijwerken per datum", "Mettre à jour les lignes par date", UpdateLinesByDateRange);
            ExtraItem(menu, "Recalculate stock by depot", "Stock herberekenen per depot", "Recalculer le stock par dépôt", UpdateStockByDepot);
            ExtraItem(menu, "Recalculate stock by series", "Stock herberekenen per reeks", "Recalculer le stock par série", UpdateStockBySerie);

            MenuElement maintenance = ExtraSubMenu(menu, "Dossier maintenance", "Dossieronderhoud", "Maintenance du dossier");
            maintenance.BeginGroup = true;
            ExtraItem(maintenance, "Import the standard data (FR)", "Standaardgegevens importeren (FR)", "Importer les données standard (FR)", MenuActions.ImportTableData);
            ExtraItem(maintenance, "Import the standard data (LU)", "Standaardgegevens importeren (LU)", "Importer les données standard (LU)", MenuActions.ImportSecondaryTableData);
            ExtraItem(maintenance, "Local data copy", "Lokale kopie van de gegevens", "Copie locale des données", MenuActions.ToggleDataExport).Checked =
                File.Exists(Globals.MainDir + StringTable.Lookup(51525));
            foreach (int id in new int[] { 49507, 49514 })
            {
                string tag = StringTable.Lookup(id);
                ExtraItem(maintenance, "Check listing " + tag, "Controlelijst " + tag, "Liste de contrôle " + tag, MenuActions.OpenTaggedListing).Tag = tag;
            }
            ExtraItem(maintenance, "Check listing (all tags)", "Controlelijst (alle tags)", "Liste de contrôle (tous les tags)", MenuActions.OpenTaggedListing).Tag = StringTable.Lookup(49626);
            ExtraItem(maintenance, "Listing", "Lijst", "Liste", MenuActions.ShowReportDialog);
            ExtraItem(maintenance, "Query listing", "Querylijst", "Liste de requête", MenuActions.ShowQueryListing);
            ExtraItem(maintenance, "Find and repair", "Opsporen en herstellen", "Détecter et réparer", MenuActions.ReviewAndApplyUpdate);
            ExtraItem(maintenance, "Period adjustment", "Periodecorrectie", "Ajustement de période", MenuActions.PostPeriodAdjustment).Enabled =
                Globals.TorlevikComptaAvailable && Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(27890)]);
            ExtraItem(maintenance, "Purge and renumber", "Opschonen en hernummeren", "Purger et renuméroter", MenuActions.RunDataPurge);
            ExtraItem(maintenance, "Delete over a period", "Over een periode verwijderen", "Supprimer sur une période", MenuActions.HandleDeleteRange);
            ExtraItem(maintenance, "Delete over a period (archives)", "Over een periode verwijderen (archief)", "Supprimer sur une période (archives)", MenuActions.ApplyDateRangeUpdate);
            ExtraItem(maintenance, "Recompute over a period", "Over een periode herberekenen", "Recalculer sur une période", MenuActions.HandleUpdateRange);
            ExtraItem(maintenance, "Restructure the sales lines", "Verkooplijnen herstructureren", "Restructurer les lignes de vente", MenuActions.PostBillingLines).Tag = StringTable.Lookup(31718);
            ExtraItem(maintenance, "Restructure the purchase lines", "Aankooplijnen herstructureren", "Restructurer les lignes d'achat", MenuActions.PostBillingLines).Tag = StringTable.Lookup(31721);
            ExtraItem(maintenance, "Run the update script", "Bijwerkingsscript uitvoeren", "Exécuter le script de mise à jour", MenuActions.ExecuteUpdateScript);
            ExtraItem(maintenance, "Statement on every table (1)", "Opdracht op elke tabel (1)", "Instruction sur chaque table (1)", MenuActions.ConfirmAndRunFirstScript);
            ExtraItem(maintenance, "Statement on every table (2)", "Opdracht op elke tabel (2)", "Instruction sur chaque table (2)", MenuActions.ConfirmAndRunSecondScript);
            ExtraItem(maintenance, "Update the database objects", "Databankobjecten bijwerken", "Mettre à jour les objets de la base", OnCheckActionClick);
            ExtraItem(maintenance, "Customisation report", "Rapport van de aanpassingen", "Rapport des personnalisations", MenuActions.OnGenerateReportClick);
            ExtraItem(maintenance, "Versions", "Versies", "Versions", MenuActions.SendVersionsInfo);
            ExtraItem(maintenance, "Back up the dossier", "Back-up van het dossier", "Sauvegarder le dossier", MenuActions.CreateNewDatabase);
            ExtraItem(maintenance, "Give access to another database", "Toegang tot een andere databank", "Accès à une autre base", MenuActions.GrantDatabaseAccess);
            ExtraItem(maintenance, "Send the triggers", "Triggers versturen", "Envoyer les déclencheurs", MenuActions.SynchronizeLogTriggers);
            ExtraItem(maintenance, "Licence identification", "Licentie-identificatie", "Identification de la licence", MenuActions.CloseCurrentDossier);

            MenuElement licenceServer = ExtraItem(menu, "Licence server", "Licentieserver", "Serveur de licences", OnAddParamClick);
            licenceServer.Enabled = !Globals.Params.ContainsKey(StringTable.Lookup(51628));
            licenceServer.BeginGroup = true;
            contextMenu = ExtraItem(menu, "Licence check through SQL Server", "Licentiecontrole via SQL Server", "Contrôle de licence par SQL Server", OnConfigureDatabaseClick);
            contextMenu.Enabled = Globals.Params.ContainsKey(StringTable.Lookup(51628));
            ExtraItem(menu, "Update the Shield certificate", "Shield-certificaat bijwerken", "Mettre à jour le certificat Shield", OnUpdateShieldCertifClick);
            return menu;
        }

        private static MenuElement ExtraSubMenu(MenuElement parent, string english, string dutch, string french)
        {
            MenuElement sub = new MenuElement(_Divers.Iif_langue(Globals.Langue, english, dutch, french));
            parent.SubItems.Add(sub);
            return sub;
        }

        private static MenuElement ExtraItem(MenuElement parent, string english, string dutch, string french, EventHandler click, IsMenuElementEnabled isEnabled = null)
        {
            MenuElement item = new MenuElement(_Divers.Iif_langue(Globals.Langue, english, dutch, french), "", isEnabled, click);
            item.Name = click.Method.Name;
            parent.SubItems.Add(item);
            return item;
        }

        // One item per record list the user may open (as the management menu lists them), with the list or its
        // module name as the Tag the handler reads.
        private static void AddSigItems(MenuElement parent, EventHandler click, bool sigAsTag)
        {
            foreach (Mss.Sig sig in Mss._SigsStatic.Sigs)
            {
                if (IsSigAllowed(sig))
                {
                    MenuElement item = new MenuElement(sig.Caption[Globals.Langue], sig.Image16, null, click);
                    item.Tag = sigAsTag ? (object)sig : sig.Module.ToString();
                    parent.SubItems.Add(item);
                }
            }
        }

        // The licence shield's menu in the mode that checks a licence file (SQL Azure: LicenseGuard.CheckConnection).
        internal static void BuildLicenceFileMenu()
        {
            ContextMenu cm = new ContextMenu();
            cm.MenuItems.Add(_Divers.Iif_langue(Globals.Langue, "Request the certificate", "Certificaat aanvragen", "Demander le certificat"), new EventHandler(LicenceChecker.RequestCertificate));
            cm.MenuItems.Add(_Divers.Iif_langue(Globals.Langue, "Write a licence request", "Licentieaanvraag schrijven", "Écrire une demande de licence"), new EventHandler(LicenceChecker.WriteLicenceRequest));
            cm.MenuItems.Add(_Divers.Iif_langue(Globals.Langue, "Check the licence file", "Licentiebestand controleren", "Vérifier le fichier de licence"), new EventHandler(LicenceChecker.CheckLicenceFile));
            GlobalSettings.ItemHost.logoBox.Image = ImageResources.shield;
            GlobalSettings.ItemHost.logoBox.ContextMenu = cm;
            GlobalSettings.ItemHost.logoBox.Visible = true;
        }
    }
}
