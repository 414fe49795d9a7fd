using System.Windows.Forms;
using App.Menus;
using DevComponents.DotNetBar;
using Xunit;

namespace Torlevik.Tests
{
    public class RibbonTests
    {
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
