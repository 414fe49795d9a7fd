using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using App.Menus;
using Torlevik.Notify;
using TorlevikApi;
using TorlevikUi;
using Xunit;

namespace Torlevik.Tests
{
    public class LocalizerTests
    {
        [Fact]
        public void TranslateTakesTheEnglishOrDutchTextForThoseCodesAndTheFrenchOtherwise()
        {
            // NotifyAlertAccept captions its button with Translate(lang, "Confirm", "Bevestigen", the French text).
            string saved = GlobalSettings.PrimaryText;
            try
            {
                string[] codes = { StringTable.Lookup(18203), StringTable.Lookup(18200), StringTable.Lookup(299), StringTable.Lookup(302) };
                string[] expected = { StringTable.Get(0x2e986), StringTable.Get(0x2e995), StringTable.Get(0x3510), StringTable.Get(0x3510) };
                for (int i = 0; i < codes.Length; i++)
                {
                    GlobalSettings.PrimaryText = codes[i];
                    NotifyAlertAccept alert = new NotifyAlertAccept("Title", "Message", 0);
                    alert.Show();
                    alert.Close();
                    Assert.Equal(expected[i], alert.AcceptButton.Text);
                }
            }
            finally
            {
                GlobalSettings.PrimaryText = saved;
            }
        }

        [Fact]
        public void ThePimReminderShowsItsButtonsInTheUsersLanguage()
        {
            // StarterMainForm.EngineCallbacks.cs opens NotifyAlertPim for a due PIM reminder; its buttons and snooze choices go through Iif_langue.
            UserLanguage saved = Globals.Langue;
            try
            {
                foreach (var lang in new[] { Tuple.Create(ApiLangues.Francais, "Report Ecouter Effacer 1 heure"), Tuple.Create(ApiLangues.Anglais, "Update Listen Delete 1 hour") })
                {
                    Globals.Langue = lang.Item1;
                    NotifyAlertPim alert = new NotifyAlertPim("Title", "Body", "", "", "", "", 2);
                    alert.Show();
                    alert.Close();
                    Assert.Equal(lang.Item2, string.Join(" ", alert.repeatButton.Text, alert.openButton.Text, alert.dismissButton.Text, alert.repeatButton.SubItems[4].Text));
                }
            }
            finally
            {
                Globals.Langue = saved;
            }
        }

        [Fact]
        public void ASavedSettingIsReadBackAndAMissingOneIsEmpty()
        {
            string placement = System.Guid.NewGuid().ToString();
            Localizer.SaveSetting("TorlevikTestsPlacement", "1,2,3,4");
            Localizer.SaveSetting("TorlevikTestsPlacement", placement);
            Assert.Equal(placement, Localizer.GetSetting("TorlevikTestsPlacement"));
            Assert.Equal("", Localizer.GetSetting("TorlevikTestsNoSuchSetting"));
        }

        [Fact]
        public void ProgramProtectionRefusesASecondCopyWhileTheFirstRuns()
        {
            // The first copy is the program itself, running once it builds its main window (Mono traces that).
            ProcessStartInfo start = new ProcessStartInfo("mono", "--trace=M:App.Menus.StarterMainForm:.ctor Torlevik.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (ManualResetEvent running = new ManualResetEvent(false))
            using (Process first = new Process { StartInfo = start })
            {
                first.OutputDataReceived += (sender, e) =>
                {
                    if (e.Data != null && e.Data.Contains("ENTER: App.Menus.StarterMainForm:.ctor"))
                        running.Set();
                };
                first.Start();
                first.BeginOutputReadLine();
                try
                {
                    Assert.True(running.WaitOne(60000));
                    using (WinForms.ClickLater(button => true, shown: "Torlevik"))
                        Assert.False(Localizer.ProgramProtection());
                }
                finally
                {
                    first.Kill();
                    first.WaitForExit();
                }
            }
        }

        [Fact]
        public void DialogsReturnTheAnswerOfTheButtonClicked()
        {
            // As SchemaUpgrader asks for the administrator's password and StarterMainForm.MultiDossierMenu.cs asks yes or no.
            using (WinForms.ClickLater(button => button.DialogResult == DialogResult.OK, "secret", "Password?"))
                Assert.Equal("secret", Dialogs.AskString("Password?", "", "E", "", false, 20, false, '●'));
            using (WinForms.ClickLater(button => button.DialogResult == DialogResult.Cancel, "secret", "Password?"))
                Assert.Equal("", Dialogs.AskString("Password?", "", "E", "", false, 20, false, '●'));
            using (WinForms.ClickLater(button => button.Text == "Yes", shown: "Delete?"))
                Assert.True(Dialogs.AnswerYesNo("Delete?", "", "E"));
            using (WinForms.ClickLater(button => button.Text == "No", shown: "Delete?"))
                Assert.False(Dialogs.AnswerYesNo("Delete?", "", "E"));
        }
    }
}
