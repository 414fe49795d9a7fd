/*
 * Switches the main window's visible texts to the language given by a code. The global main form
 * is told first, then the code is compared with string-table entries to pick the Dutch, English,
 * German or French branch. Each branch sets the shared Api.ApiLangue and then rewrites the text of
 * the ribbon buttons, labels and menu actions. The Dutch and English branches assign fixed texts:
 * table strings or each item's DutchText or EnglishText property. The German and French branch
 * passes French source texts through Localizer.Translate with the code.
 */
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
            // The global main form only gets the new code when it is set. Otherwise this form is
            // relabelled on its own. In both cases ChangeLangue runs before Api.ApiLangue and the
            // texts below are updated.
            if (GlobalSettings.MainForm != null)
            {
                // Change la langue de la fenêtre principale
                GlobalSettings.MainForm.ChangeLangue(codeLangue);
            }

            // On détermine la langue
            if (codeLangue == StringTable.Lookup(18200))
            {
                // The code is compared by plain string equality with a table entry, so a code that
                // differs in case or spacing does not match and falls through to the later
                // branches. Api.ApiLangue is shared state, set here before any text is assigned.
                Api.ApiLangue = ApiLangues.Neerlandais;

                // In this branch every button and label text is read straight from the string
                // table by key, with no Localizer call.
                this.ToolButtonA.Text = StringTable.Lookup(733332);
                this.ToolButtonB.Text = StringTable.Lookup(733361);
                this.ExitItem.Text = StringTable.Lookup(197480);
                this.ExportButton.Text = StringTable.Lookup(733392);
                this.versionLabel.Text = StringTable.Lookup(733423);
                this.exitButton.Text = StringTable.Lookup(733456);
                this.LanguageButton.Text = StringTable.Lookup(733491);
                // Api.Iif picks the first text when the ribbon is expanded and the second when it
                // is collapsed, so the label matches the Expanded state at the moment of this
                // call. Both lookups are method arguments, so both run either way.
                this.helpButton.Text = Api.Iif(this.MainRibbon.Expanded, StringTable.Lookup(733500), StringTable.Lookup(733517));
                // ConnectButton and DisconnectButton are given the same key, so they show
                // identical text. The English and German/French branches do the same.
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
                // From here on, each menu item or action supplies its own Dutch text through its
                // DutchText property instead of a table key.
                this.ExpandableItem.Text = this.ExpandableItem.DutchText;
                this.findAction.Text = this.findAction.DutchText;
                this.menuLabels.Text = this.menuLabels.DutchText;
                this.jumpAction.Text = this.jumpAction.DutchText;
                this.menuExport.Text = this.menuExport.DutchText;
                this.backAction.Text = this.backAction.DutchText;
                this.forwardAction.Text = this.forwardAction.DutchText;
                this.menuRestore.Text = this.menuRestore.DutchText;
                this.closeAction.Text = this.closeAction.DutchText;
                this.menuUsers.Text = this.menuUsers.DutchText;
                this.menuImport.Text = this.menuImport.DutchText;
                this.exitAction.Text = this.exitAction.DutchText;
                this.menuBackup.Text = this.menuBackup.DutchText;
                this.menuActivate.Text = this.menuActivate.DutchText;
                this.menuDeactivate.Text = this.menuDeactivate.DutchText;
                this.helpAction.Text = this.helpAction.DutchText;
                this.aboutAction.Text = this.aboutAction.DutchText;
                this.menuLoadDbf.Text = this.menuLoadDbf.DutchText;
                this.deleteAction.Text = this.deleteAction.DutchText;
                this.copyAction.Text = this.copyAction.DutchText;
                this.selectAction.Text = this.selectAction.DutchText;
                this.renameAction.Text = this.renameAction.DutchText;
                this.moveAction.Text = this.moveAction.DutchText;
                this.pasteAction.Text = this.pasteAction.DutchText;
                // For confirmButton the tooltip is set rather than the caption. Its visible text
                // is left as it was.
                this.confirmButton.Tooltip = StringTable.Lookup(734133);
            }
            else if (codeLangue == StringTable.Lookup(18203))
            {
                // The English branch mirrors the Dutch one step for step: the same controls in the
                // same order, with English keys and EnglishText properties.
                Api.ApiLangue = ApiLangues.Anglais;
                    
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
                // Key 13319 is also the source text that the German/French branch passes to
                // Localizer.Translate for the same button.
                this.printButton.Text = StringTable.Lookup(13319);
                this.shareButton.Text = StringTable.Lookup(734393);
                // Key 2858 is likewise reused below as the translation source for ReportsMenuItem.
                this.ReportsMenuItem.Text = StringTable.Lookup(2858);
                this.StartupItem.Text = StringTable.Lookup(734418);
                this.SaveLayoutItem.Text = StringTable.Lookup(734453);
                this.sortButton.Text = StringTable.Lookup(734480);
                this.filterButton.Text = StringTable.Lookup(734559);
                this.viewButton.Text = StringTable.Lookup(734634);
                // groupButton reads key 733900 here, the same key the Dutch branch uses for it.
                this.groupButton.Text = StringTable.Lookup(733900);
                this.settingsButton.Text = StringTable.Lookup(734717);
                // Each item's own EnglishText property replaces its Text, matching the DutchText
                // pattern above.
                this.ExpandableItem.Text = this.ExpandableItem.EnglishText;
                this.findAction.Text = this.findAction.EnglishText;
                this.menuLabels.Text = this.menuLabels.EnglishText;
                this.jumpAction.Text = this.jumpAction.EnglishText;
                this.menuExport.Text = this.menuExport.EnglishText;
                this.backAction.Text = this.backAction.EnglishText;
                this.forwardAction.Text = this.forwardAction.EnglishText;
                this.menuRestore.Text = this.menuRestore.EnglishText;
                this.closeAction.Text = this.closeAction.EnglishText;
                this.menuUsers.Text = this.menuUsers.EnglishText;
                this.menuImport.Text = this.menuImport.EnglishText;
                this.exitAction.Text = this.exitAction.EnglishText;
                this.menuBackup.Text = this.menuBackup.EnglishText;
                this.menuActivate.Text = this.menuActivate.EnglishText;
                this.menuDeactivate.Text = this.menuDeactivate.EnglishText;
                this.helpAction.Text = this.helpAction.EnglishText;
                this.aboutAction.Text = this.aboutAction.EnglishText;
                this.menuLoadDbf.Text = this.menuLoadDbf.EnglishText;
                this.deleteAction.Text = this.deleteAction.EnglishText;
                this.copyAction.Text = this.copyAction.EnglishText;
                this.selectAction.Text = this.selectAction.EnglishText;
                this.renameAction.Text = this.renameAction.EnglishText;
                this.moveAction.Text = this.moveAction.EnglishText;
                this.pasteAction.Text = this.pasteAction.EnglishText;

                // Only the tooltip of confirmButton changes, as in the Dutch branch.
                this.confirmButton.Tooltip = StringTable.Lookup(734859);
            }
            else
            {
                // The code is checked against one more entry to choose Deutsch. Any other code
                // that matched neither earlier entry ends up as Francais, so an unknown code gives
                // French settings. Both results then share the same text-assignment steps below.
                if (codeLangue == StringTable.Lookup(302))
                {
                    Api.ApiLangue = ApiLangues.Deutsch;
                }
                else
                {
                    Api.ApiLangue = ApiLangues.Francais;
                }

                // Each text is produced by Localizer.Translate from the language code and a source
                // string read from the table. The translation is done at the moment of the call
                // instead of being stored per language.
                this.ToolButtonA.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2420));
                this.ToolButtonB.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2476));
                this.ExitItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2540));
                this.ExportButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2574));
                this.versionLabel.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2630));
                this.exitButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2696));
                this.LanguageButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2776));
                // The expanded and collapsed texts are both translated before Api.Iif chooses one,
                // because both are evaluated as arguments.
                this.helpButton.Text = Api.Iif(this.MainRibbon.Expanded, Localizer.Translate(codeLangue, StringTable.Lookup(2000)), Localizer.Translate(codeLangue, StringTable.Lookup(2040)));
                this.ConnectButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2800));
                this.DisconnectButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2800));
                this.printButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(13319));
                this.shareButton.Text = Localizer.Translate(codeLangue, StringTable.Lookup(13336));
                this.ReportsMenuItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2858));
                this.StartupItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(2896));
                this.SaveLayoutItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(11442));
                // These captions are built from three parts: a table prefix, the translated label,
                // and a table suffix. For example, sortButton is the text of 734900, then
                // Translate(codeLangue, text of 2978), then the text of 734947. filterButton,
                // viewButton and groupButton reuse the same suffix key 734947.
                this.sortButton.Text = StringTable.Lookup(734900) + Localizer.Translate(codeLangue, StringTable.Lookup(2978)) + StringTable.Lookup(734947);
                this.filterButton.Text = StringTable.Lookup(734970) + Localizer.Translate(codeLangue, StringTable.Lookup(3004)) + StringTable.Lookup(734947);
                this.viewButton.Text = StringTable.Lookup(735015) + Localizer.Translate(codeLangue, StringTable.Lookup(3022)) + StringTable.Lookup(734947);
                this.groupButton.Text = StringTable.Lookup(735066) + Localizer.Translate(codeLangue, StringTable.Lookup(3040)) + StringTable.Lookup(734947);
                // settingsButton takes a different suffix key, 735226, instead of the 734947
                // shared by the four buttons above.
                this.settingsButton.Text = StringTable.Lookup(735115) + Localizer.Translate(codeLangue, StringTable.Lookup(17801)) + StringTable.Lookup(735226);
                // FrenchText is the source passed to Localizer for both German and French, so it
                // must hold the French wording for every item listed here.
                this.ExpandableItem.Text = Localizer.Translate(codeLangue, this.ExpandableItem.FrenchText);
                this.findAction.Text = Localizer.Translate(codeLangue, this.findAction.FrenchText);
                this.menuLabels.Text = Localizer.Translate(codeLangue, this.menuLabels.FrenchText);
                this.jumpAction.Text = Localizer.Translate(codeLangue, this.jumpAction.FrenchText);
                this.menuExport.Text = Localizer.Translate(codeLangue, this.menuExport.FrenchText);
                this.backAction.Text = Localizer.Translate(codeLangue, this.backAction.FrenchText);
                this.forwardAction.Text = Localizer.Translate(codeLangue, this.forwardAction.FrenchText);
                this.menuRestore.Text = Localizer.Translate(codeLangue, this.menuRestore.FrenchText);
                this.closeAction.Text = Localizer.Translate(codeLangue, this.closeAction.FrenchText);
                this.menuUsers.Text = Localizer.Translate(codeLangue, this.menuUsers.FrenchText);
                this.menuImport.Text = Localizer.Translate(codeLangue, this.menuImport.FrenchText);
                this.exitAction.Text = Localizer.Translate(codeLangue, this.exitAction.FrenchText);
                this.menuBackup.Text = Localizer.Translate(codeLangue, this.menuBackup.FrenchText);
                this.menuActivate.Text = Localizer.Translate(codeLangue, this.menuActivate.FrenchText);
                this.menuDeactivate.Text = Localizer.Translate(codeLangue, this.menuDeactivate.FrenchText);
                this.helpAction.Text = Localizer.Translate(codeLangue, this.helpAction.FrenchText);
                this.aboutAction.Text = Localizer.Translate(codeLangue, this.aboutAction.FrenchText);
                this.menuLoadDbf.Text = Localizer.Translate(codeLangue, this.menuLoadDbf.FrenchText);
                this.deleteAction.Text = Localizer.Translate(codeLangue, this.deleteAction.FrenchText);
                this.copyAction.Text = Localizer.Translate(codeLangue, this.copyAction.FrenchText);
                this.selectAction.Text = Localizer.Translate(codeLangue, this.selectAction.FrenchText);
                this.renameAction.Text = Localizer.Translate(codeLangue, this.renameAction.FrenchText);
                this.moveAction.Text = Localizer.Translate(codeLangue, this.moveAction.FrenchText);
                this.pasteAction.Text = Localizer.Translate(codeLangue, this.pasteAction.FrenchText);

                // Only the tooltip of confirmButton is translated here, as in the other branches.
                this.confirmButton.Tooltip = Localizer.Translate(codeLangue, StringTable.Lookup(3080));
                // DevicesMenuItem is assigned only in this branch. After a switch to Dutch or
                // English it keeps whatever text it had before.
                this.DevicesMenuItem.Text = Localizer.Translate(codeLangue, StringTable.Lookup(735249));
            }
        }

        #endregion LangageForm
    }
}
