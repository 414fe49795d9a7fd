using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using App.Menus;
using DevComponents.DotNetBar;
using TorlevikUi;
using TorlevikUi._Dialogs;
using TorlevikUi.Widgets;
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
                    GlobalSettings.AutoLoginUser = "ADMIN";
                    Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));

                    // File, Edit, the side menu, the journals, the accounting and the reporting actions, Extra, Management
                    Assert.Equal(new[] { "&Fichier", "&Edition", "Contacts", "Journaux", "Actions", "Actions", "E&xtra", "Gestion" },
                        form.MainBar.Items.Cast<BaseItem>().Select(item => item.Text));
                    // the sales tab shows the buttons of its default layout; the other modules are not licensed here
                    Assert.Equal(new[] { "Ventes", "Achats", "Caisse", "Inventaire", "Calculatrice" },
                        form.HomeTab.Panel.Controls.OfType<RibbonBar>().SelectMany(bar => bar.Items.Cast<BaseItem>()).Select(item => item.Text));
                    Assert.True(form.HomeTab.Enabled);
                    // the engine's version (870) shows the entries of newer engines: the statistics report
                    Assert.Contains(Leaves(form.MainBar.Items), item => item.Text == StringTable.Lookup(28904));
                    // closing the window ends the session: the user's widgets (none moved) are not saved again
                    form.Close();
                    Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(DialogSqlError).Name));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void ADutchUserGetsDutchMenusAndHisWidgetsWhereHeLeftThem()
        {
            DataTable widgets = new DataTable("cu_widgets");
            widgets.Columns.Add("file");
            widgets.Columns.Add("location", typeof(Point));
            widgets.Columns.Add("class");
            widgets.Columns.Add("size", typeof(Size));
            widgets.Rows.Add(typeof(NoteWidget).Assembly.Location, new Point(40, 30), typeof(NoteWidget).FullName, Size.Empty);
            StringWriter xml = new StringWriter();
            widgets.WriteXml(xml, XmlWriteMode.WriteSchema);
            using (Dossier dossier = Dossier.Create(sql, "MENUS2"))
            {
                using (StarterMainForm form = Dossier.MainWindow())
                {
                    dossier.OpenIn(form);
                    dossier.Run(dossier.Database, "UPDATE UTILISA SET Langue = 'NED' UPDATE cu SET widgets = '" + xml + "'");
                    GlobalSettings.AutoLoginUser = "ADMIN";
                    Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));

                    Assert.Equal(StringTable.Lookup(79017), form.MainBar.Items[0].Text);
                    WidgetContainer note = form.ContentPanel.Controls.OfType<WidgetContainer>().Single(c => c.Controls[0] is NoteWidget);
                    Assert.Equal(new Point(40, 30), note.Location);
                    // the user moves it; the session's end saves it, and the next login puts it there
                    note.Location = new Point(90, 60);
                    form.Close();
                }
                using (StarterMainForm form = Dossier.MainWindow())
                {
                    dossier.OpenIn(form);
                    GlobalSettings.AutoLoginUser = "ADMIN";
                    Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));
                    Assert.Equal(new Point(90, 60), form.ContentPanel.Controls.OfType<WidgetContainer>().Single(c => c.Controls[0] is NoteWidget).Location);
                    Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(DialogSqlError).Name));
                }
            }
        }

        static IEnumerable<BaseItem> Leaves(SubItemsCollection items)
        {
            return items.Cast<BaseItem>().SelectMany(item => item.SubItems.Count == 0 ? new[] { item } : Leaves(item.SubItems));
        }
    }

    // A widget that a plug-in DLL provides (this one).
    public class NoteWidget : WidgetBaseControl
    {
    }
}
