using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TorlevikClientServer
{
    /// <summary>Called for each client that connects; false refuses (closes) it.</summary>
    public delegate bool ClientEvent(Server sender, ClientInfo client);

    /// <summary>Called (on the client's reading thread) for each message a client sends.</summary>
    public delegate void ConnectionRead(ClientInfo client, string text);

    /// <summary>A TCP server on a port of every local address; each client is read on its own thread.</summary>
    public class Server
    {
        readonly TcpListener listener;
        readonly ClientEvent clientEvent;
        readonly List<ClientInfo> clients = new List<ClientInfo>();
        volatile bool closed;

        public Server(int port, ClientEvent clientEvent)
        {
            this.clientEvent = clientEvent;
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Start();
        }

        void AcceptLoop()
        {
            while (!closed)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                ClientInfo client = new ClientInfo(socket);
                if (clientEvent != null && !clientEvent(this, client))
                {
                    client.Close();
                    continue;
                }
                lock (clients)
                    clients.Add(client);
                Thread thread = new Thread(client.ReadLoop);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>Stops listening and closes every client.</summary>
        public void Close()
        {
            closed = true;
            listener.Stop();
            lock (clients)
            {
                foreach (ClientInfo client in clients)
                    client.Close();
                clients.Clear();
            }
        }
    }

    /// <summary>A connected client: messages are the texts between delimiters.</summary>
    public class ClientInfo
    {
        public readonly Socket Socket;
        /// <summary>Ends each message, read or sent ("" : every read is a message).</summary>
        public string Delimiter = "";
        public event ConnectionRead OnRead;

        internal ClientInfo(Socket socket)
        {
            Socket = socket;
        }

        internal void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            StringBuilder pending = new StringBuilder();
            Decoder decoder = Encoding.Default.GetDecoder();
            char[] chars = new char[Encoding.Default.GetMaxCharCount(buffer.Length)];
            try
            {
                int read;
                while ((read = Socket.Receive(buffer)) > 0)
                {
                    pending.Append(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
                    if (Delimiter == "")
                    {
                        Raise(pending.ToString());
                        pending.Length = 0;
                        continue;
                    }
                    string text = pending.ToString();
                    int end;
                    while ((end = text.IndexOf(Delimiter, StringComparison.Ordinal)) >= 0)
                    {
                        Raise(text.Substring(0, end));
                        text = text.Substring(end + Delimiter.Length);
                    }
                    pending.Length = 0;
                    pending.Append(text);
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Close();
        }

        void Raise(string text)
        {
            ConnectionRead handler = OnRead;
            if (handler != null)
                handler(this, text);
        }

        /// <summary>Sends the text followed by the delimiter; "" when sent, else the error's text.</summary>
        public string Send(string text)
        {
            try
            {
                Socket.Send(Encoding.Default.GetBytes(text + Delimiter));
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        internal void Close()
        {
            try
            {
                Socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            Socket.Close();
        }
    }
}
