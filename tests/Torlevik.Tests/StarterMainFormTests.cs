using System.Linq;
using App.Menus;
using DevComponents.DotNetBar;
using Xunit;

namespace Torlevik.Tests
{
    public class StarterMainFormTests
    {
        [Fact]
        public void TheMainWindowOpensWithItsRibbonTabsInTheUsersLanguage()
        {
            using (StarterMainForm form = new StarterMainForm(new string[0], null))
            {
                RibbonTabItem[] tabs = form.MainRibbon.Items.OfType<RibbonTabItem>().ToArray();
                Assert.Contains(form.HomeTab, tabs);
                Assert.Contains(form.ReportsTab, tabs);
                Assert.Contains(form.ToolsTab, tabs);
                // the tab captions follow the language code that the constructor chose
                string expected = GlobalSettings.PrimaryText == StringTable.Lookup(18200) ? form.HomeTab.DutchText
                    : GlobalSettings.PrimaryText == StringTable.Lookup(18203) ? form.HomeTab.EnglishText : form.HomeTab.FrenchText;
                Assert.Equal(expected, form.HomeTab.Text);
                Assert.False(string.IsNullOrEmpty(form.HomeTab.Text));
            }
        }
    }
}
