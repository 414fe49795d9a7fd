// Stand-in for Microsoft SQL Server: listens on 127.0.0.1:<port> and speaks TDS 7.4 to System.Data.SqlClient
// (prelogin without encryption, LOGIN7, SQL batches, RPC sp_executesql, transaction manager requests), keeping each
// database in a SQLite file of the data folder. Usage: dotnet SqlServerStandIn.dll <port> <dataFolder> [<script.sql>]: a
// script given is run first, as a batch sent to master (start.sh creates the sample dossier's database so).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        internal static string DataFolder;

        private static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn <port> <dataFolder> [<script.sql>]");
                Environment.Exit(2);
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            DataFolder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(DataFolder);
            Engine.EnsureDatabase("master");
            if (args.Length > 2)
            {
                TdsSession script = new TdsSession(null) { W = new TdsWriter(Stream.Null, 4096) };
                script.Engine = new Engine(script);
                script.Engine.Open("master", "sa");
                script.Engine.ExecuteBatch(File.ReadAllText(args[2]), null, false);
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0] + ", data in " + DataFolder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                Thread t = new Thread(() => new TdsSession(client).Run());
                t.IsBackground = true;
                t.Start();
            }
        }
    }

    /// <summary>One client connection: reads TDS messages and answers them.</summary>
    internal sealed class TdsSession
    {
        private readonly TcpClient client;
        private readonly Stream stream;
        private int packetSize = 4096;
        private string loginDatabase = "master";
        internal Engine Engine;
        internal TdsWriter W;

        internal TdsSession(TcpClient client)
        {
            this.client = client;
            stream = client == null ? Stream.Null : client.GetStream();
        }

        internal void Run()
        {
            try
            {
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null)
                        break;
                    W = new TdsWriter(stream, packetSize);
                    if (Engine != null && (status & 0x18) != 0)
                        Engine.Reset(loginDatabase, (status & 0x10) != 0);
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(msg); break;
                        case 0x01: Batch(msg); break;
                        case 0x03: Rpc(msg); break;
                        case 0x0E: TransactionRequest(msg); break;
                        case 0x06: W.Done(0xFD, 0x20, 0, 0); break;
                        default: throw new IOException("unsupported TDS packet type " + type);
                    }
                    W.Flush();
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is SocketException))
                    Console.Error.WriteLine(e);
            }
            if (Engine != null)
                Engine.Close();
            client.Close();
        }

        private byte[] ReadMessage(out byte type, out byte status)
        {
            MemoryStream ms = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            status = 0;
            bool first = true;
            while (true)
            {
                if (!ReadFull(header, 8))
                    return null;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                    first = false;
                }
                int len = (header[2] << 8) | header[3];
                byte[] body = new byte[len - 8];
                if (!ReadFull(body, body.Length))
                    return null;
                ms.Write(body, 0, body.Length);
                if ((header[1] & 1) != 0)
                    return ms.ToArray();
            }
        }

        private bool ReadFull(byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(buf, got, count - got);
                if (n <= 0)
                    return false;
                got += n;
            }
            return true;
        }

        private void PreLogin()
        {
            // options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
            byte[][] values = { new byte[] { 16, 0, 0x10, 0x00, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0, 0, 0, 1 }, new byte[] { 0 } };
            int offset = values.Length * 5 + 1;
            MemoryStream ms = new MemoryStream();
            for (int i = 0; i < values.Length; i++)
            {
                ms.WriteByte((byte)i);
                ms.WriteByte((byte)(offset >> 8));
                ms.WriteByte((byte)offset);
                ms.WriteByte(0);
                ms.WriteByte((byte)values[i].Length);
                offset += values[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (byte[] v in values)
                ms.Write(v, 0, v.Length);
            W.Raw(ms.ToArray());
        }

        private void Login(byte[] m)
        {
            int requested = BitConverter.ToInt32(m, 8);
            string user = LoginString(m, 40);
            string database = LoginString(m, 68);
            if (database != "")
                loginDatabase = database;
            Engine = new Engine(this);
            string error = Engine.Open(loginDatabase, user);
            if (error != null)
            {
                W.Error(4060, 1, 11, error);
                W.Done(0xFD, 0x02, 0, 0);
                return;
            }
            if (requested >= 512 && requested <= 32767)
            {
                W.EnvChange(4, requested.ToString(), packetSize.ToString());
                packetSize = requested;
            }
            W.EnvChange(1, Engine.Database, "master");
            W.Info(5701, 2, 0, "Changed database context to '" + Engine.Database + "'.");
            W.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
            W.EnvChange(2, "us_english", "");
            W.LoginAck();
            W.Done(0xFD, 0, 0, 0);
            W.PacketSize = packetSize;
        }

        private static string LoginString(byte[] m, int at)
        {
            int ib = BitConverter.ToUInt16(m, at), cch = BitConverter.ToUInt16(m, at + 2);
            return Encoding.Unicode.GetString(m, ib, cch * 2);
        }

        private static int SkipHeaders(byte[] m)
        {
            return m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0;
        }

        private void Batch(byte[] m)
        {
            int at = SkipHeaders(m);
            string sql = Encoding.Unicode.GetString(m, at, m.Length - at);
            Engine.ExecuteBatch(sql, null, false);
        }

        private void Rpc(byte[] m)
        {
            TdsReader r = new TdsReader(m, SkipHeaders(m));
            int nameLen = r.UShort();
            string proc;
            if (nameLen == 0xFFFF)
            {
                int id = r.UShort();
                proc = id == 10 ? "sp_executesql" : id == 13 ? "sp_prepexec" : "proc#" + id;
            }
            else
                proc = r.Chars(nameLen);
            r.UShort();
            List<KeyValuePair<string, object>> args = new List<KeyValuePair<string, object>>();
            while (!r.End)
            {
                string name = r.Chars(r.Byte());
                r.Byte();
                object value = r.TypedValue();
                args.Add(new KeyValuePair<string, object>(name, value));
            }
            if (proc.ToLowerInvariant() == "sp_executesql" && args.Count > 0)
            {
                Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < args.Count; i++)
                    vars[args[i].Key] = args[i].Value;
                Engine.ExecuteBatch(Convert.ToString(args[0].Value), vars, true);
            }
            else
                Engine.ExecuteProcCall(proc, args);
        }

        private void TransactionRequest(byte[] m)
        {
            int at = SkipHeaders(m);
            int request = BitConverter.ToUInt16(m, at);
            string error = null;
            switch (request)
            {
                case 5: error = Engine.BeginTransaction(); break;
                case 7: error = Engine.EndTransaction(true); break;
                case 8: error = Engine.EndTransaction(false); break;
                default: error = "Transaction request " + request + " is not supported."; break;
            }
            if (error != null)
                W.Error(3902, 1, 16, error);
            W.Done(0xFD, error != null ? 2 : 0, 0, 0);
        }
    }

    /// <summary>Reads the typed parameter values of an RPC request.</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] b;
        private int p;

        internal TdsReader(byte[] b, int p)
        {
            this.b = b;
            this.p = p;
        }

        internal bool End { get { return p >= b.Length; } }
        internal int Byte() { return b[p++]; }
        internal int UShort() { p += 2; return BitConverter.ToUInt16(b, p - 2); }
        internal int Int() { p += 4; return BitConverter.ToInt32(b, p - 4); }
        internal string Chars(int n) { p += n * 2; return Encoding.Unicode.GetString(b, p - n * 2, n * 2); }
        internal byte[] Bytes(int n) { byte[] r = new byte[n]; Array.Copy(b, p, r, 0, n); p += n; return r; }

        private long Le(int n)
        {
            long v = 0;
            for (int i = n - 1; i >= 0; i--)
                v = (v << 8) | b[p + i];
            p += n;
            return v;
        }

        private byte[] Plp()
        {
            long total = Le(8);
            if (total == -1)
                return null;
            MemoryStream ms = new MemoryStream();
            int chunk;
            while ((chunk = Int()) != 0)
                ms.Write(Bytes(chunk), 0, chunk);
            return ms.ToArray();
        }

        internal object TypedValue()
        {
            int t = Byte();
            switch (t)
            {
                case 0x1F: return null;
                case 0x30: return (long)Byte();
                case 0x34: return (long)(short)Le(2);
                case 0x38: return (long)(int)Le(4);
                case 0x7F: return Le(8);
                case 0x32: return Byte() != 0;
                case 0x3B: return (double)BitConverter.ToSingle(Bytes(4), 0);
                case 0x3E: return BitConverter.ToDouble(Bytes(8), 0);
                case 0x3D: return DateTimeValue(8);
                case 0x3A: return DateTimeValue(4);
                case 0x3C: return MoneyValue(8);
                case 0x7A: return MoneyValue(4);
            }
            if (t == 0x26 || t == 0x68 || t == 0x6D || t == 0x6F || t == 0x6E || t == 0x24)
            {
                Byte();
                int len = Byte();
                if (len == 0)
                    return null;
                switch (t)
                {
                    case 0x26: return len == 1 ? (long)Byte() : len == 2 ? (long)(short)Le(2) : len == 4 ? (long)(int)Le(4) : Le(8);
                    case 0x68: return Byte() != 0;
                    case 0x6D: return len == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                    case 0x6F: return DateTimeValue(len);
                    case 0x6E: return MoneyValue(len);
                    default: return new Guid(Bytes(16)).ToString().ToUpperInvariant();
                }
            }
            if (t == 0x6A || t == 0x6C)
            {
                Byte();
                Byte();
                int scale = Byte();
                int len = Byte();
                if (len == 0)
                    return null;
                bool positive = Byte() == 1;
                byte[] mag = Bytes(len - 1);
                decimal v = 0;
                for (int i = mag.Length - 1; i >= 0; i--)
                    v = v * 256 + mag[i];
                for (int i = 0; i < scale; i++)
                    v /= 10;
                return positive ? v : -v;
            }
            if (t == 0x28 || t == 0x29 || t == 0x2A || t == 0x2B)
            {
                int scale = t == 0x28 ? 0 : Byte();
                int len = Byte();
                if (len == 0)
                    return null;
                int timeLen = t == 0x28 ? 0 : scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                long ticks = 0;
                if (timeLen > 0)
                {
                    long units = Le(timeLen);
                    for (int i = scale; i < 7; i++)
                        units *= 10;
                    ticks = units;
                }
                if (t == 0x29)
                    return new DateTime(ticks);
                DateTime d = new DateTime(1, 1, 1).AddDays(Le(3)).AddTicks(ticks);
                if (t == 0x2B)
                    Le(2);
                return d;
            }
            if (t == 0xA7 || t == 0xAF || t == 0xE7 || t == 0xEF || t == 0xA5 || t == 0xAD)
            {
                int max = UShort();
                bool unicode = t == 0xE7 || t == 0xEF, binary = t == 0xA5 || t == 0xAD;
                if (!binary)
                    Bytes(5);
                byte[] data;
                if (max == 0xFFFF)
                    data = Plp();
                else
                {
                    int len = UShort();
                    data = len == 0xFFFF ? null : Bytes(len);
                }
                if (data == null || binary)
                    return data;
                return unicode ? Encoding.Unicode.GetString(data) : Encoding.GetEncoding(1252).GetString(data);
            }
            if (t == 0x23 || t == 0x63 || t == 0x22)
            {
                Int();
                if (t != 0x22)
                    Bytes(5);
                int len = Int();
                if (len == -1)
                    return null;
                byte[] data = Bytes(len);
                return t == 0x22 ? data : t == 0x63 ? Encoding.Unicode.GetString(data) : (object)Encoding.GetEncoding(1252).GetString(data);
            }
            throw new InvalidDataException("unsupported parameter type 0x" + t.ToString("X2"));
        }

        private DateTime DateTimeValue(int len)
        {
            if (len == 4)
            {
                int days = (int)Le(2), minutes = (int)Le(2);
                return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(minutes);
            }
            int d = (int)Le(4);
            long ticks300 = (uint)Le(4);
            return new DateTime(1900, 1, 1).AddDays(d).AddMilliseconds(Math.Round(ticks300 * 10 / 3.0));
        }

        private decimal MoneyValue(int len)
        {
            long v = len == 4 ? (int)Le(4) : ((long)(int)Le(4) << 32) | (uint)Le(4);
            return v / 10000m;
        }
    }

    /// <summary>Writes response tokens and sends them as TDS packets of type 4.</summary>
    internal sealed class TdsWriter
    {
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly Stream stream;
        private readonly MemoryStream buf = new MemoryStream();
        internal int PacketSize;

        internal TdsWriter(Stream stream, int packetSize)
        {
            this.stream = stream;
            PacketSize = packetSize;
        }

        internal void Raw(byte[] b) { buf.Write(b, 0, b.Length); }
        internal void U8(int v) { buf.WriteByte((byte)v); }
        internal void U16(int v) { U8(v); U8(v >> 8); }
        internal void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
        internal void U64(long v) { U32(v & 0xFFFFFFFFL); U32(v >> 32); }
        internal void BVarChar(string s) { U8(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        internal void UsVarChar(string s) { U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

        private void WithLength(byte token, Action body)
        {
            U8(token);
            long at = buf.Position;
            U16(0);
            body();
            long end = buf.Position;
            buf.Position = at;
            U16((int)(end - at - 2));
            buf.Position = end;
        }

        internal void EnvChange(int type, string newValue, string oldValue)
        {
            WithLength(0xE3, () => { U8(type); BVarChar(newValue); BVarChar(oldValue); });
        }

        internal void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
        {
            WithLength(0xE3, () => { U8(type); U8(newValue.Length); Raw(newValue); U8(oldValue.Length); Raw(oldValue); });
        }

        internal void Info(int number, int state, int cls, string text) { Message(0xAB, number, state, cls, text); }
        internal void Error(int number, int state, int cls, string text) { Message(0xAA, number, state, cls, text); }

        private void Message(byte token, int number, int state, int cls, string text)
        {
            WithLength(token, () => { U32(number); U8(state); U8(cls); UsVarChar(text); BVarChar("TORLEVIK-SQL"); BVarChar(""); U32(1); });
        }

        internal void LoginAck()
        {
            WithLength(0xAD, () => { U8(1); Raw(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar("Microsoft SQL Server"); Raw(new byte[] { 16, 0, 0x10, 0x00 }); });
        }

        internal void Done(int token, int status, int curCmd, long count)
        {
            U8(token);
            U16(status);
            U16(curCmd);
            U64(count);
        }

        internal void ReturnStatus(int value) { U8(0x79); U32(value); }

        internal void ColMetadata(List<Column> cols)
        {
            U8(0x81);
            U16(cols.Count);
            foreach (Column c in cols)
            {
                U32(0);
                U16(0x09);
                switch (c.Kind)
                {
                    case ColKind.Int: U8(0x26); U8(c.Size); break;
                    case ColKind.Bit: U8(0x68); U8(1); break;
                    case ColKind.Float: U8(0x6D); U8(c.Size); break;
                    case ColKind.Decimal: U8(0x6A); U8(17); U8(c.Precision); U8(c.Scale); break;
                    case ColKind.DateTime: U8(0x6F); U8(8); break;
                    case ColKind.String: U8(0xE7); U16(c.Max ? 0xFFFF : 8000); Raw(Collation); break;
                    case ColKind.Binary: U8(0xA5); U16(c.Max ? 0xFFFF : 8000); break;
                }
                BVarChar(c.Name);
            }
        }

        internal void Row(List<Column> cols, object[] row)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++)
            {
                Column c = cols[i];
                object v = row[i];
                if (v == null)
                {
                    if (c.Kind == ColKind.String || c.Kind == ColKind.Binary)
                    {
                        if (c.Max) U64(-1); else U16(0xFFFF);
                    }
                    else
                        U8(0);
                    continue;
                }
                switch (c.Kind)
                {
                    case ColKind.Int:
                        U8(c.Size);
                        long l = (long)v;
                        for (int k = 0; k < c.Size; k++)
                            U8((int)(l >> (8 * k)));
                        break;
                    case ColKind.Bit: U8(1); U8((bool)v ? 1 : 0); break;
                    case ColKind.Float:
                        U8(c.Size);
                        Raw(c.Size == 4 ? BitConverter.GetBytes((float)(double)v) : BitConverter.GetBytes((double)v));
                        break;
                    case ColKind.Decimal:
                        {
                            decimal d = Math.Round((decimal)v, c.Scale);
                            U8(17);
                            U8(d < 0 ? 0 : 1);
                            decimal mag = Math.Abs(d);
                            for (int k = 0; k < c.Scale; k++)
                                mag *= 10;
                            int[] bits = decimal.GetBits(decimal.Truncate(mag));
                            U32(bits[0]); U32(bits[1]); U32(bits[2]); U32(0);
                            break;
                        }
                    case ColKind.DateTime:
                        {
                            DateTime dt = (DateTime)v;
                            TimeSpan since = dt - new DateTime(1900, 1, 1);
                            int days = (int)Math.Floor(since.TotalDays);
                            double ms = (dt - new DateTime(1900, 1, 1).AddDays(days)).TotalMilliseconds;
                            U8(8);
                            U32(days);
                            U32((long)Math.Round(ms * 3 / 10.0));
                            break;
                        }
                    case ColKind.String:
                    case ColKind.Binary:
                        {
                            byte[] data = c.Kind == ColKind.String ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
                            if (c.Max)
                            {
                                U64(data.Length);
                                if (data.Length > 0)
                                {
                                    U32(data.Length);
                                    Raw(data);
                                }
                                U32(0);
                            }
                            else
                            {
                                U16(data.Length);
                                Raw(data);
                            }
                            break;
                        }
                }
            }
        }

        internal void Flush()
        {
            byte[] all = buf.ToArray();
            int max = PacketSize - 8, at = 0, id = 1;
            do
            {
                int n = Math.Min(max, all.Length - at);
                bool last = at + n >= all.Length;
                byte[] header = { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, (byte)id++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(all, at, n);
                at += n;
            }
            while (at < all.Length);
            stream.Flush();
            buf.SetLength(0);
        }
    }
}
