using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikClientServer;
using TorlevikApi;
using TorlevikUi.Wait;

namespace App.Menus {
    internal static class ServerConnection {
        private static TorlevikClientServer.Server server;

        internal static void StartServer(int port) {
            if (server != null) {
                server.Close();
                server = null;
            }
            try {
                server = new TorlevikClientServer.Server(port, new ClientEvent(OnClientConnect));
            } catch (Exception ex) {
                server = null;
                Console.WriteLine(StringTable.Lookup(614941) + ex.Message);
                return;
            }
            foreach (RibbonTabItem tab in GlobalSettings.RibbonTabs) {
                Torlevik.RibbonCustomContainer container = (Torlevik.RibbonCustomContainer)tab.Tag;
                container.PassRoamingPort(port);
            }
        }
        internal static void StopServer() {
            if (server != null) {
                server.Close();
                server = null;
            }
        }
        private static bool OnClientConnect(TorlevikClientServer.Server sender, ClientInfo client) {
            client.Delimiter = StringTable.Lookup(610153);
            client.OnRead += new ConnectionRead(OnClientRead);
            return true;
        }
        private static void OnClientRead(ClientInfo client, string text) {
            ServerEndpoint request = new ServerEndpoint();
            request.Address = ((IPEndPoint)client.Socket.RemoteEndPoint).Address;
            string port = Api.StrExtract(text, StringTable.Lookup(615000), StringTable.Lookup(615025));
            if (port != "") {
                request.Port = Convert.ToInt32(port);
            } else {
                request.Port = 0;
            }
            request.Key = Api.StrExtract(text, StringTable.Lookup(615052), StringTable.Lookup(615071));
            request.Secret = Api.StrExtract(text, StringTable.Lookup(615092), StringTable.Lookup(615113));
            request.Owner = Api.StrExtract(text, StringTable.Lookup(615136), StringTable.Lookup(615147));
            request.Tag = Api.StrExtract(text, StringTable.Lookup(615160), StringTable.Lookup(615177));
            string region = Api.StrExtract(text, StringTable.Lookup(615196), StringTable.Lookup(615217));
            string notes = Api.StrExtract(text, StringTable.Lookup(615240), StringTable.Lookup(615257));
            if (region != "") {
                if (region != GlobalSettings.Region || notes != GlobalSettings.Notes) {
                    string refused = client.Send(StringTable.Lookup(615276));
                    return;
                }
            }
            HandleRequest(request);
            string answer = client.Send(StringTable.Lookup(84376));
        }
        private static void HandleRequest(ServerEndpoint request) {
            if (GlobalSettings.ItemHost.InvokeRequired) {
                GlobalSettings.ItemHost.Invoke(new RequestDelegate(HandleRequest), new object[] { request });
                return;
            }
            bool isTagged = false;
            string label = null;
            string command = request.Owner;
            if (command.StartsWith(StringTable.Lookup(615393))) {
                WaitStatic.WaitWindow(command.Substring(11));
                label = null;
            } else if (command == StringTable.Lookup(615416)) {
                WaitStatic.WaitClear();
                label = null;
            } else if (command.StartsWith(StringTable.Lookup(615435))) {
                label = AlertActions.FormatLabel(command.Substring(3), false);
            } else if (command.StartsWith(StringTable.Lookup(615442))) {
                label = AlertActions.FormatLabel(command.Substring(10), true);
            } else if (command.StartsWith(StringTable.Lookup(615463))) {
                label = StringTable.Lookup(615498) + AlertActions.QueueFileDelivery(request) + StringTable.Lookup(84284);
            } else if (command.StartsWith(StringTable.Lookup(615632))) {
                label = StringTable.Lookup(615673) + AlertActions.QueueTaggedDelivery(request) + StringTable.Lookup(84284);
                isTagged = true;
            } else if (command.StartsWith(StringTable.Lookup(615819))) {
                AlertActions.ShowAcceptAlert(request);
            } else if (command.StartsWith(StringTable.Lookup(615856))) {
                label = StringTable.Lookup(615885) + AlertActions.ShowInfoAlert(request) + StringTable.Lookup(84284);
            } else if (command.StartsWith(StringTable.Lookup(616006))) {
                AlertActions.ShowFileAlert(request);
            } else if (command.StartsWith(StringTable.Lookup(616049))) {
                label = StringTable.Lookup(616084) + AlertActions.ShowReferenceAlert(request) + StringTable.Lookup(84284);
            } else if (command.StartsWith(StringTable.Lookup(616218))) {
                label = StringTable.Lookup(616249) + AlertActions.ShowShortInfoAlert(request) + StringTable.Lookup(84284);
            } else if (command.StartsWith(StringTable.Lookup(616374))) {
                AlertActions.ShowAlertFromTags(request);
            } else if (command.StartsWith(StringTable.Lookup(616395))) {
                foreach (RibbonTabItem tab in GlobalSettings.RibbonTabs) {
                    Torlevik.RibbonCustomContainer container = (Torlevik.RibbonCustomContainer)tab.Tag;
                    container.PassMessage(command.Substring(13));
                }
            }
            if (label != null && request.Port != 0) {
                SendReply(request, label, isTagged);
            }
        }
        internal static void SendReply(ServerEndpoint endpoint, string text, bool tagged) {
            SendToClient(endpoint, StringTable.Lookup(616422) + Api.Iif(tagged, StringTable.Lookup(616427), "") + StringTable.Lookup(616442) + text);
        }
        internal static void SendToClient(ServerEndpoint endpoint, string message) {
            IPEndPoint target = new IPEndPoint(endpoint.Address, endpoint.Port);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try {
                socket.Connect(target);
                byte[] data = Encoding.Default.GetBytes(StringTable.Lookup(615136) + message + StringTable.Lookup(616445));
                socket.Send(data);
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
                socket = null;
            } catch {
            }
        }
        private delegate void RequestDelegate(ServerEndpoint request);
    }
}
