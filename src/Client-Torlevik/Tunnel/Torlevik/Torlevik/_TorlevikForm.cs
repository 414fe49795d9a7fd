using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikUi.Interfaces;

namespace App.Menus
{
    /// <summary>
    /// Classe de la fenêtre principale.
    /// </summary>
    partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm
    {
        #region LangageForm

        /// <summary>
        /// Change la langue du formulaire.
        /// </summary>
        /// <param name="codeLangue">Code de la langue.</param>
        private void ApplyLanguage(string codeLangue)
        {
            if (GlobalSettings.MainForm != null)
            {
                // Change la langue de la fenêtre principale
                GlobalSettings.MainForm.ChangeLangue(codeLangue);
            }

            // On détermine la langue
            if (codeLangue == StringTable.Lookup(18200))
            {
                Api.ApiLangue = ApiLangues.Nl;

                this.ToolButtonA.Text = StringTable.Lookup(733332);
                this.ToolButtonB.Text = StringTable.Lookup(733361);
                this.ExitItem.Text = StringTable.Lookup(197480);
                this.ExportButton.Text = StringTable.Lookup(733392);
                this.versionLabel.Text = StringTable.Lookup(733423);
                this.exitButton.Text = StringTable.Lookup(733456);
                this.LanguageButton.Text = StringTable.Lookup(733491);
                this.helpButton.Text = Api.Iif(this.MainRibbon.Expanded, StringTable.Lookup(733500), StringTable.Lookup(733517));
                this.ConnectButton.Text = StringTable.Lookup(733534);
                this.DisconnectButton.Text = StringTable.Lookup(733534);
                this.printButton.Text = StringTable.Lookup(34233);
                this.shareButton.Text = StringTable.Lookup(733563);
                this.ReportsMenuItem.Text = StringTable.Lookup(733578);
                this.StartupItem.Text = StringTable.Lookup(733589);
                this.SaveLayoutItem.Text = StringTable.Lookup(733632);
                this.sortButton.Text = StringTable.Lookup(733663);
                this.filterButton.Text = StringTable.Lookup(733742);
                this.viewButton.Text = StringTable.Lookup(733819);
                this.groupButton.Text = StringTable.Lookup(733900);
                this.settingsButton.Text = StringTable.Lookup(733983);
                this.ExpandableItem.Text = this.ExpandableItem.TextNl;
                this.findAction.Text = this.findAction.TextNl;
                this.menuLabels.Text = this.menuLabels.TextNl;
                this.jumpAction.Text = this.jumpAction.TextNl;
                this.menuExport.Text = this.menuExport.TextNl;
                this.backAction.Text = this.backAction.TextNl;
                this.forwardAction.Text = this.forwardAction.TextNl;
                this.menuRestore.Text = this.menuRestore.TextNl;
                this.closeAction.Text = this.closeAction.TextNl;
                this.menuUsers.Text = this.menuUsers.TextNl;
                this.menuImport.Text = this.menuImport.TextNl;
                this.exitAction.Text = this.exitAction.TextNl;
                this.menuBackup.Text = this.menuBackup.TextNl;
                this.menuActivate.Text = this.menuActivate.TextNl;
                this.menuDeactivate.Text = this.menuDeactivate.TextNl;
                this.helpAction.Text = this.helpAction.TextNl;
                this.aboutAction.Text = this.aboutAction.TextNl;
                this.menuLoadDbf.Text = this.menuLoadDbf.TextNl;
                this.deleteAction.Text = this.deleteAction.TextNl;
                this.copyAction.Text = this.copyAction.TextNl;
                this.selectAction.Text = this.selectAction.TextNl;
                this.renameAction.Text = this.renameAction.TextNl;
                this.moveAction.Text = this.moveAction.TextNl;
                this.pasteAction.Text = this.pasteAction.TextNl;
                this.confirmButton.Tooltip = StringTable.Lookup(734133);
            }
            else if (codeLangue == StringTable.Lookup(18203))
            {
                Api.ApiLangue = ApiLangues.En;
                    
                this.ToolButtonA.Text = StringTable.Lookup(734178);
                this.ToolButtonB.Text = StringTable.Lookup(734203);
                this.ExitItem.Text = StringTable.Lookup(734230);
                this.ExportButton.Text = StringTable.Lookup(734239);
                this.versionLabel.Text = StringTable.Lookup(734262);
                this.exitButton.Text = StringTable.Lookup(734293);
                this.LanguageButton.Text = StringTable.Lookup(734326);
                this.helpButton.Text = Api.Iif(this.MainRibbon.Expanded, StringTable.Lookup(734339), StringTable.Lookup(734366));
                this.ConnectButton.Text = StringTable.Lookup(38653);
                this.DisconnectButton.Text = StringTable.Lookup(38653);
                this.printButton.Text = StringTable.Lookup(13319);
                this.shareButton.Text = StringTable.Lookup(734393);
                this.ReportsMenuItem.Text = StringTable.Lookup(2858);
                this.StartupItem.Text = StringTable.Lookup(734418);
                this.SaveLayoutItem.Text = StringTable.Lookup(734453);
                this.sortButton.Text = StringTable.Lookup(734480);
                this.filterButton.Text = StringTable.Lookup(734559);
                this.viewButton.Text = StringTable.Lookup(734634);
                this.groupButton.Text = StringTable.Lookup(733900);
                this.settingsButton.Text = StringTable.Lookup(734717);
                this.ExpandableItem.Text = this.ExpandableItem.TextEn;
                this.findAction.Text = this.findAction.TextEn;
                this.menuLabels.Text = this.menuLabels.TextEn;
                this.jumpAction.Text = this.jumpAction.TextEn;
                this.menuExport.Text = this.menuExport.TextEn;
                this.backAction.Text = this.backAction.TextEn;
                this.forwardAction.Text = this.forwardAction.TextEn;
                this.menuRestore.Text = this.menuRestore.TextEn;
                this.closeAction.Text = this.closeAction.TextEn;
                this.menuUsers.Text = this.menuUsers.TextEn;
                this.menuImport.Text = this.menuImport.TextEn;
                this.exitAction.Text = this.exitAction.TextEn;
                this.menuBackup.Text = this.menuBackup.TextEn;
                this.menuActivate.Text = this.menuActivate.TextEn;
                this.menuDeactivate.Text = this.menuDeactivate.TextEn;
                this.helpAction.Text = this.helpAction.TextEn;
                this.aboutAction.Text = this.aboutAction.TextEn;
                this.menuLoadDbf.Text = this.menuLoadDbf.TextEn;
                this.deleteAction.Text = this.deleteAction.TextEn;
                this.copyAction.Text = this.copyAction.TextEn;
                this.selectAction.Text = this.selectAction.TextEn;
                this.renameAction.Text = this.renameAction.TextEn;
                this.moveAction.Text = this.moveAction.TextEn;
                this.pasteAction.Text = this.pasteAction.TextEn;

                this.confirmButton.Tooltip = StringTable.Lookup(734859);
            }
            else
            {
                if (codeLangue == StringTable.Lookup(302))
                {
                    Api.ApiLangue = ApiLangues.De;
                }
                else
                {
                    Api.ApiLangue = ApiLangues.Fr;
                }

                this.ToolButtonA.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2420));
                this.ToolButtonB.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2476));
                this.ExitItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2540));
                this.ExportButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2574));
                this.versionLabel.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2630));
                this.exitButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2696));
                this.LanguageButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2776));
                this.helpButton.Text = Api.Iif(this.MainRibbon.Expanded, Localizer.Translate(codeLangue, StringTable.Lookup(2000)), Localizer.Translate(codeLangue, StringTable.Lookup(2000)));
                this.ConnectButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2800));
                this.DisconnectButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2800));
                this.printButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(13319));
                this.shareButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(13336));
                this.ReportsMenuItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2858));
                this.StartupItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2896));
                this.SaveLayoutItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(11442));
                this.sortButton.Text = StringTable.Lookup(734900) + Localizer.Translate(codeLangue, StringTable.Lookup(2978)) + StringTable.Lookup(734947);
                this.filterButton.Text = StringTable.Lookup(734970) + Localizer.Translate(codeLangue, StringTable.Lookup(3004)) + StringTable.Lookup(734947);
                this.viewButton.Text = StringTable.Lookup(735015) + Localizer.Translate(codeLangue, StringTable.Lookup(3022)) + StringTable.Lookup(734947);
                this.groupButton.Text = StringTable.Lookup(735066) + Localizer.Translate(codeLangue, StringTable.Lookup(3040)) + StringTable.Lookup(734947);
                this.settingsButton.Text = StringTable.Lookup(735115) + Localizer.Translate(codeLangue, StringTable.Lookup(17801)) + StringTable.Lookup(735226);
                this.ExpandableItem.Text = Localizer.Translate(codeLangue, this.ExpandableItem.TextKey);
                this.findAction.Text = Localizer.Translate(codeLangue, this.findAction.TextKey);
                this.menuLabels.Text = Localizer.Translate(codeLangue, this.menuLabels.TextKey);
                this.jumpAction.Text = Localizer.Translate(codeLangue, this.jumpAction.TextKey);
                this.menuExport.Text = Localizer.Translate(codeLangue, this.menuExport.TextKey);
                this.backAction.Text = Localizer.Translate(codeLangue, this.backAction.TextKey);
                this.forwardAction.Text = Localizer.Translate(codeLangue, this.forwardAction.TextKey);
                this.menuRestore.Text = Localizer.Translate(codeLangue, this.menuRestore.TextKey);
                this.closeAction.Text = Localizer.Translate(codeLangue, this.closeAction.TextKey);
                this.menuUsers.Text = Localizer.Translate(codeLangue, this.menuUsers.TextKey);
                this.menuImport.Text = Localizer.Translate(codeLangue, this.menuImport.TextKey);
                this.exitAction.Text = Localizer.Translate(codeLangue, this.exitAction.TextKey);
                this.menuBackup.Text = Localizer.Translate(codeLangue, this.menuBackup.TextKey);
                this.menuActivate.Text = Localizer.Translate(codeLangue, this.menuActivate.TextKey);
                this.menuDeactivate.Text = Localizer.Translate(codeLangue, this.menuDeactivate.TextKey);
                this.helpAction.Text = Localizer.Translate(codeLangue, this.helpAction.TextKey);
                this.aboutAction.Text = Localizer.Translate(codeLangue, this.aboutAction.TextKey);
                this.menuLoadDbf.Text = Localizer.Translate(codeLangue, this.menuLoadDbf.TextKey);
                this.deleteAction.Text = Localizer.Translate(codeLangue, this.deleteAction.TextKey);
                this.copyAction.Text = Localizer.Translate(codeLangue, this.copyAction.TextKey);
                this.selectAction.Text = Localizer.Translate(codeLangue, this.selectAction.TextKey);
                this.renameAction.Text = Localizer.Translate(codeLangue, this.renameAction.TextKey);
                this.moveAction.Text = Localizer.Translate(codeLangue, this.moveAction.TextKey);
                this.pasteAction.Text = Localizer.Translate(codeLangue, this.pasteAction.TextKey);

                this.confirmButton.Tooltip = Localizer.Translate(codeLangue, StringTable.Lookup(3080));
                this.DevicesMenuItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(735249));
            }
        }

        #endregion LangageForm
    }
}
