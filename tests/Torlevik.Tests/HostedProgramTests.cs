using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using App.Menus;
using DevComponents.DotNetBar;
using TorlevikApi;
using Xunit;

namespace Torlevik.Tests
{
    // The messages of the hosted ERP program (the external one, which Mono cannot host), handed to the main window's
    // WndProc as the WM_COPYDATA messages that TorlevikWMsender builds.
    public class HostedProgramTests : IClassFixture<SqlServerFixture>
    {
        readonly SqlServerFixture sql;

        public HostedProgramTests(SqlServerFixture sql)
        {
            this.sql = sql;
        }

        static void Send(StarterMainForm form, string text)
        {
            byte[] bytes = Encoding.Default.GetBytes(text + "\0");
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
            IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TorlevikWM.CopyData)));
            try
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                Marshal.StructureToPtr(new TorlevikWM.CopyData { dwData = (IntPtr)TorlevikWM.TorlevikWMsender.AnsiText, cbData = bytes.Length, lpData = buffer }, data, false);
                Message message = Message.Create(form.Handle, TorlevikWM.TorlevikWMsender.WM_COPYDATA, IntPtr.Zero, data);
                typeof(StarterMainForm).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { message });
            }
            finally
            {
                Marshal.FreeHGlobal(data);
                Marshal.FreeHGlobal(buffer);
            }
        }

        // A click on a button of the window (not shown here)
        static void Click(Control button)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void TheHostedProgramsProgressShowsStepsAndHidesInTheStatusBar()
        {
            // <TL_PROGRESS_M> also sets the taskbar button's progress (the shell's TaskbarList, a stand-in here)
            using (StarterMainForm form = Dossier.MainWindow())
            {
                Send(form, "<TL_PROGRESS_M>10!");
                Assert.True(form.progressBar.Visible);
                Assert.False(form.progressLabel.Visible);
                Assert.Equal(10, form.progressBar.Maximum);
                Send(form, "<TL_PROGRESS_STEP>3");
                Send(form, "<TL_PROGRESS_STEP>4!");
                Assert.Equal(7, form.progressBar.Value);
                Send(form, "<TL_PROGRESS_END>");
                Assert.False(form.progressBar.Visible);
                Assert.True(form.progressLabel.Visible);
                Assert.Equal(0, form.progressBar.Value);
            }
        }

        [Fact]
        public void AStoppedTimerIsSavedInTheDossier()
        {
            using (Dossier dossier = Dossier.Create(sql, "TIMER1"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                dossier.OpenIn(form);
                // the hosted program turns time tracking on for member M1; a timer is started (product, reporting:
                // the first ones, OK), then stopped and saved (Yes)
                Send(form, "<TL_TIMERS>ADMIN     1M1        Anna");
                Click(form.confirmButton);
                TimerPanel timer = form.Guard.Controls.OfType<TimerPanel>().Single();
                Click(timer.Controls.OfType<ButtonX>().First(b => b.Name == "stopButton"));
                DataRow saved = Api.Zselect(dossier.Folder, "SELECT * FROM Activities").Tables[0].Rows.Cast<DataRow>().Single();
                Assert.Equal("M1", saved["member_id"].ToString().Trim());
                Assert.Equal("P1", saved["product_id"].ToString().Trim());
                Assert.Equal("R1", saved["reporting_id"].ToString().Trim());
                Assert.True(timer.IsDisposed);
            }
        }
    }
}
