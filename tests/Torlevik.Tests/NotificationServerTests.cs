using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Menus;
using TorlevikUi;
using Xunit;

namespace Torlevik.Tests
{
    public class NotifyServerTests
    {
        [Fact]
        public void TheNotificationServerRunsACommandOfItsRegionAndRefusesOneOfAnotherRegion()
        {
            using (StarterMainForm form = new StarterMainForm(new string[0], null))
            {
                // The read thread hands each request to the main window's thread.
                IntPtr handle = form.Handle;
                // The dossier's country and application, as the login hands them over (MajuroUpdateGlobals).
                Globals.Params = new Dictionary<string, string> { { "PAYS", "BE" } };
                Globals.TorlevikAppl = TorlevikAppl.Torlevik;
                form.MajuroUpdateGlobals(false);
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                ServerConnection.StartServer(port);
                try
                {
                    string end = StringTable.Lookup(610153);
                    string belgian = Tag(615196, 615217, "BE") + Tag(615240, 615257, "Torlevik");
                    string french = Tag(615196, 615217, "FR") + Tag(615240, 615257, "Torlevik");

                    Assert.Equal(StringTable.Lookup(84376) + end,
                        Request(port, belgian + Tag(615136, 615147, StringTable.Lookup(615393) + "Importing orders") + end, end));
                    Assert.Equal("Importing orders", WaitText(form));

                    Assert.Equal(StringTable.Lookup(615276) + end,
                        Request(port, french + Tag(615136, 615147, StringTable.Lookup(615416)) + end, end));
                    Assert.Equal("Importing orders", WaitText(form));
                }
                finally
                {
                    ServerConnection.StopServer();
                    TorlevikUi.Wait.WaitStatic.WaitClear();
                }
            }
        }

        static string Tag(int open, int close, string value)
        {
            return StringTable.Lookup(open) + value + StringTable.Lookup(close);
        }

        // The text of the newest open window but the main one (the wait window), null when none is open.
        static string WaitText(Form main)
        {
            return Application.OpenForms.Cast<Form>().Where(f => f != main).Reverse().SelectMany(f => f.Controls.OfType<Label>()).Select(l => l.Text).FirstOrDefault();
        }

        // Sends the request from another thread while this one (the window's) runs its messages.
        static string Request(int port, string text, string end)
        {
            Task<string> answer = Task.Run(() =>
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    client.ReceiveTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    byte[] bytes = Encoding.Default.GetBytes(text);
                    stream.Write(bytes, 0, bytes.Length);
                    StringBuilder received = new StringBuilder();
                    byte[] buffer = new byte[256];
                    int read;
                    while (!received.ToString().EndsWith(end) && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        received.Append(Encoding.Default.GetString(buffer, 0, read));
                    return received.ToString();
                }
            });
            while (!answer.Wait(10))
                Application.DoEvents();
            return answer.Result;
        }
    }
}
