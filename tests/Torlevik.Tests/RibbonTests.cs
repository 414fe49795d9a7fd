using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Menus;
using DevComponents.DotNetBar;
using TorlevikUi;
using Xunit;

namespace Torlevik.Tests
{
    public class RibbonTests : IClassFixture<SqlServerFixture>
    {
        readonly SqlServerFixture sql;

        public RibbonTests(SqlServerFixture sql)
        {
            this.sql = sql;
        }

        // The buttons of a tab's panel, as PopulateRibbon built them.
        static PluginButton[] Buttons(LocalizedTabItem tab)
        {
            return tab.Panel.Controls.OfType<RibbonBar>().SelectMany(b => b.Items.OfType<PluginButton>()).ToArray();
        }

        static ButtonItem Item(StarterMainForm form, string name)
        {
            return (ButtonItem)typeof(StarterMainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        [Fact]
        public void TheAdministratorEditsATabAndTheRibbonShowsItAtOnceAndAfterARebuild()
        {
            using (Dossier dossier = Dossier.Create(sql, "RIB1"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                // the administrator logs in, with the sales module
                dossier.OpenIn(form);
                GlobalSettings.AutoLoginUser = "ADMIN";
                Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));
                // Customise > Tabs is offered on the selected tab (the user's ribbon lock NoRib is off)
                form.MainRibbon.SelectedRibbonTabItem = form.HomeTab;
                Item(form, "LanguageButton").FillPopup(new ToolStrip().Items);
                Assert.True(Item(form, "printButton").Enabled);
                // in the tab editor, the purchases button (shown by its action's caption) becomes Commandes, with the
                // cash action picked in its combo; saved
                object shown = null;
                ExtraMenuTests.Answer(dossier, Item(form, "printButton").RaiseClick, "TableEditorForm", editor =>
                {
                    DataGridView grid = WinForms.All(editor).OfType<DataGridView>().First();
                    grid.Refresh();
                    DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => "Achats".Equals(r.Cells["Texte"].Value));
                    shown = row.Cells["Code"].FormattedValue;
                    grid.CurrentCell = row.Cells["Code"];
                    grid.BeginEdit(true);
                    ComboBox combo = (ComboBox)grid.EditingControl;
                    combo.SelectedIndex = combo.FindStringExact("Caisse");
                    grid.CurrentCell = row.Cells["Texte"];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = "Commandes";
                    // the inventory button is renamed only: Tab through its action keeps the action
                    DataGridViewRow renamed = grid.Rows.Cast<DataGridViewRow>().First(r => "Inventaire".Equals(r.Cells["Texte"].Value));
                    grid.CurrentCell = renamed.Cells["Texte"];
                    grid.EditingControl.Text = "Stock";
                    grid.CurrentCell = renamed.Cells["Code"];
                    grid.CurrentCell = renamed.Cells["Texte"];
                    grid.EndEdit();
                    WinForms.All(editor).OfType<Button>().First(b => b.Name == "saveButton").PerformClick();
                    if (editor.Visible)
                        editor.Close();
                });
                Assert.Equal("Achats", shown);
                // the ribbon shows it at once, then after a rebuild from the dossier (the user logs in again)
                for (int rebuilt = 0; rebuilt < 2; rebuilt++)
                {
                    Assert.DoesNotContain(Buttons(form.HomeTab), b => b.Text == "Achats");
                    Assert.Equal("Caisse (moteur Torlevik).", Buttons(form.HomeTab).Single(b => b.Text == "Commandes").FallbackText);
                    Assert.Equal("Inventaire (moteur Torlevik).", Buttons(form.HomeTab).Single(b => b.Text == "Stock").FallbackText);
                    GlobalSettings.AutoLoginUser = "ADMIN";
                    Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ReLogin));
                }
            }
        }

        [Fact]
        public void ClickingAWebLinkInACollapsedRibbonQueuesTheNavigationAndFoldsTheTab()
        {
            // As RibbonMenuBuilder.PopulateRibbon shows a module's info link: a WebLinkButton in a RibbonBar on the tab's panel.
            StarterMainForm saved = GlobalSettings.ItemHost;
            using (Form form = new Form())
            {
                RibbonControl ribbon = new RibbonControl();
                form.Controls.Add(ribbon);
                LocalizedTabItem tab = new LocalizedTabItem { FrenchText = "Accueil" };
                ribbon.Items.Add(tab);
                RibbonPanel panel = new RibbonPanel();
                ribbon.Controls.Add(panel);
                tab.Panel = panel;
                RibbonBar bar = new RibbonBar();
                panel.Controls.Add(bar);
                WebLinkButton link = new WebLinkButton(tab) { Url = "https://torlevik.example/info", Text = "Info" };
                bar.Items.Add(link);
                StarterMainForm host = WinForms.Host(ribbon);
                GlobalSettings.ItemHost = host;
                try
                {
                    ribbon.Expanded = false;
                    tab.Expanded = true;
                    bar.RecalcLayout();
                    bar.Strip.Items[0].PerformClick();

                    Assert.Equal(StringTable.Lookup(601233) + "https://torlevik.example/info", host.ActivationTimer.Tag);
                    Assert.True(host.ActivationTimer.Enabled);
                    Assert.False(tab.Expanded);
                }
                finally
                {
                    host.ActivationTimer.Dispose();
                    GlobalSettings.ItemHost = saved;
                }
            }
        }
    }
}
