using System.Globalization;
using System.Linq;
using System.Threading;
using App.Menus;
using DevComponents.DotNetBar;
using TorlevikUi;
using Xunit;

namespace Torlevik.Tests
{
    public class MenuBarTests : IClassFixture<SqlServerFixture>
    {
        readonly SqlServerFixture sql;

        public MenuBarTests(SqlServerFixture sql)
        {
            this.sql = sql;
        }

        [Fact]
        public void AfterTheLoginTheMenuBarShowsTheUsersMenusAndTheSalesTabItsButtons()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-BE");
            try
            {
                using (Dossier dossier = Dossier.Create(sql, "MENUS1"))
                using (StarterMainForm form = Dossier.MainWindow())
                {
                    dossier.OpenIn(form);
                    // the dossier's administrator (every right) works in sales (COMPTABLE), not in accounting (ORDRE)
                    GlobalSettings.CurrentRole = "ADMIN";
                    Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));

                    // File, Edit, the side menu, the journals, the accounting and the reporting actions, Extra, Management
                    Assert.Equal(new[] { "&Fichier", "&Edition", "Contacts", "Journaux", "Actions", "Actions", "E&xtra", "Gestion" },
                        form.MainBar.Items.Cast<BaseItem>().Select(item => item.Text));
                    // the sales tab shows the buttons of its default layout; the other modules are not licensed here
                    Assert.Equal(new[] { "Ventes", "Achats", "Caisse", "Inventaire", "Calculatrice" },
                        form.HomeTab.Panel.Controls.OfType<RibbonBar>().SelectMany(bar => bar.Items.Cast<BaseItem>()).Select(item => item.Text));
                    Assert.True(form.HomeTab.Enabled);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }
    }
}
