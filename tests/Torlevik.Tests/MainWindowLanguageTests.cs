using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using App.Menus;
using TorlevikUi;
using Xunit;

namespace Torlevik.Tests
{
    public class MainWindowLanguageTests
    {
        [Theory]
        [InlineData("nl-BE", 733491, 79017)]
        [InlineData("en-GB", 734326, 79006)]
        [InlineData("fr-BE", 2776, 79034)]
        public void AfterTheLoginTheMainWindowKeepsTheUsersLanguage(string culture, int optionsText, int fileText)
        {
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                using (StarterMainForm form = new StarterMainForm(new string[0], null))
                {
                    string homeTab = form.HomeTab.Text;
                    Globals.Params = new Dictionary<string, string> { { "PAYS", "BE" } };
                    Globals.CurrentUser = User();

                    // The engine's login: the host takes the engine's globals (its language among them), then builds
                    // its menu bar and translates the window again when its language changed.
                    form.MajuroUpdateGlobals(false);
                    form.MajuroCreateMenu(false);

                    Assert.Equal(StringTable.Lookup(optionsText), form.MainRibbon.Items[StringTable.Lookup(749168)].Text);
                    Assert.Equal(StringTable.Lookup(fileText), form.MainBar.Items[0].Text);
                    Assert.Equal(homeTab, form.HomeTab.Text);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        // A row of the dossier's user table (UTILISA) with the columns that the login and the menu bar read, and no
        // rights (the sales and accounting menus read the dossier's journals).
        static DataRow User()
        {
            DataTable users = new DataTable("UTILISA");
            users.Columns.Add("Id").DefaultValue = "ANNA";
            users.Columns.Add("IDENTMED").DefaultValue = "";
            foreach (string column in new[] { "ORDRE", "COMPTABLE", "GesCom", "Compta", "IsAdmin", "Extras", "NoMoment", "NoEchEmit", "NoEchRecep", "NoExport", "NoImport" })
                users.Columns.Add(column, typeof(bool)).DefaultValue = false;
            return users.Rows.Add();
        }
    }
}
