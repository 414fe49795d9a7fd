using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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

        [Fact]
        public void TheStyleChosenInTheOptionsMenuColoursTheRibbonAtOnceAndAfterARestart()
        {
            string style = Localizer.GetSetting(StringTable.Lookup(732804)), anim = Localizer.GetSetting(StringTable.Lookup(738885));
            try
            {
                Color black, silver, green;
                using (StarterMainForm form = new StarterMainForm(new string[0], null))
                {
                    Choose(form, "buttonStyleBlack");
                    black = RibbonColour(form);
                    Choose(form, "buttonStyleSilver");
                    silver = RibbonColour(form);
                }
                Assert.NotEqual(black, silver);
                using (StarterMainForm form = new StarterMainForm(new string[0], null))
                {
                    Assert.Equal(silver, RibbonColour(form));
                    // a Metro colour shows on the status bar, also after the start-up has built the menu of every colour
                    Choose(form, "Green");
                    green = BarColour(form);
                }
                Assert.True(green.G > 100 && green.R == 0 && green.B == 0, green.ToString()); // the theme's (0, 138, 0)
                using (StarterMainForm form = new StarterMainForm(new string[0], null))
                    Assert.Equal(green, BarColour(form));
            }
            finally
            {
                Localizer.SaveSetting(StringTable.Lookup(732804), style);
                Localizer.SaveSetting(StringTable.Lookup(738885), anim);
            }
        }

        // Clicks the entry of the Options menu's Style submenu that has the name.
        static void Choose(StarterMainForm form, string name)
        {
            Func<IEnumerable<BaseItem>, IEnumerable<BaseItem>> all = null;
            all = items => items.SelectMany(item => new[] { item }.Concat(all(item.SubItems.Cast<BaseItem>())));
            all(form.MainRibbon.Items.Cast<BaseItem>()).Single(item => item.Name == name).RaiseClick();
        }

        // The colours that the ribbon's panel (at its foot) and the status bar (its top line) paint themselves with.
        static Color RibbonColour(StarterMainForm form) => Painted(form.HomeTab.Panel, form.HomeTab.Panel.Height - 1);

        static Color BarColour(StarterMainForm form) => Painted(form.CountdownBar.Controls.OfType<ToolStrip>().Single(), 0);

        static Color Painted(Control control, int y)
        {
            using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                return bitmap.GetPixel(bitmap.Width / 2, y);
            }
        }

        [Fact]
        public void QuitClosesTheWindowAndUpdateAndQuitStartsTheUpdater()
        {
            // the start menu's "Quitter Torlevik" closes the window, as "Quitter" does
            using (StarterMainForm form = new StarterMainForm(new string[0], null))
            {
                form.Show();
                form.ActivationTimer.Stop(); // no dossier opens at start
                ((ButtonItem)typeof(StarterMainForm).GetField("exitButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).RaiseClick();
                Application.DoEvents(); // the end of the message loop that the exit asks for
                Assert.True(form.IsDisposed);
            }
            // "Mettre à jour et quitter", confirmed: the window closes and starts the updater (here a script that notes its arguments)
            string updater = StringTable.Lookup(737493), ran = updater + ".ran";
            Directory.CreateDirectory(Path.GetDirectoryName(updater));
            File.WriteAllText(updater, "#!/bin/sh\necho \"$@\" > " + ran + "\n");
            Process.Start("chmod", "+x " + updater).WaitForExit();
            try
            {
                using (StarterMainForm form = new StarterMainForm(new string[0], null))
                using (WinForms.ClickLater(b => new[] { "Oui", "Yes", "Ja" }.Contains(b.Text)))
                {
                    form.Show();
                    form.ActivationTimer.Stop(); // no dossier opens at start
                    Assert.True(form.ExportButton.Enabled);
                    form.ExportButton.RaiseClick();
                    Application.DoEvents();
                    Assert.True(form.IsDisposed);
                }
                for (int i = 0; i < 100 && !File.Exists(ran); i++)
                    Thread.Sleep(50);
                Assert.Equal(StringTable.Lookup(737542), File.ReadAllText(ran).Trim());
            }
            finally
            {
                File.Delete(updater);
                File.Delete(ran);
            }
        }
    }
}
