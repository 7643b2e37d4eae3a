/*
 * Stand-in for SQL Server: listens on 127.0.0.1 and speaks enough TDS 7.4 for System.Data.SqlClient
 * (PRELOGIN without encryption, LOGIN7 with SQL logins, SQL batches, sp_executesql RPCs, attention).
 * Every client connection runs on its own thread; the statements are answered by StatementHandler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Accepts loopback TCP clients and gives each one a thread that reads TDS request messages,
    /// dispatches them by message type and sends back token-stream replies built by TokenWriter.
    /// All connections share one ServerData, loaded once by the constructor. Each connection gets a
    /// fresh StatementHandler and its own process ID, counting up from 52. Login must succeed
    /// before batches or RPCs find a session to run in.
    /// </summary>
    public class TdsServer : IDisposable
    {
        private readonly ServerData data;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private Thread acceptThread;
        private volatile bool stopped;
        private int nextSpid = 51;

        public TdsServer(string dataFilePath)
        {
            data = ServerData.Load(dataFilePath);
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port. Returns the bound port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "TdsServer accept" };
            acceptThread.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Dispose()
        {
            stopped = true;
            if (listener != null)
            {
                listener.Stop();
            }
            lock (clients)
            {
                foreach (TcpClient c in clients)
                {
                    c.Close();
                }
                clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                lock (clients)
                {
                    clients.Add(client);
                }
                var connection = new TdsConnection(client, data, new StatementHandler(data), Interlocked.Increment(ref nextSpid));
                var thread = new Thread(() =>
                {
                    connection.Run();
                    lock (clients)
                    {
                        clients.Remove(client);
                    }
                }) { IsBackground = true, Name = "TdsServer connection" };
                thread.Start();
            }
        }
    }

    /// <summary>One client connection: reads request messages and writes the replies.</summary>
    internal class TdsConnection
    {
        private const int PacketSize = 4096;
        private readonly TcpClient client;
        private readonly ServerData data;
        private readonly StatementHandler handler;
        private readonly int spid;
        private Stream stream;
        private Session session;

        public TdsConnection(TcpClient client, ServerData data, StatementHandler handler, int spid)
        {
            this.client = client;
            this.data = data;
            this.handler = handler;
            this.spid = spid;
        }

        public void Run()
        {
            try
            {
                stream = client.GetStream();
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    switch (type)
                    {
                        case 0x12:
                            // PRELOGIN: version 15.0.2000, encryption not supported.
                            Send(new byte[] { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02 });
                            break;
                        case 0x10:
                            Login(message);
                            break;
                        case 0x01:
                            Execute(Encoding.Unicode.GetString(message, SkipHeaders(message), message.Length - SkipHeaders(message)), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
                            break;
                        case 0x03:
                            Rpc(message);
                            break;
                        case 0x06:
                            var attention = new TokenWriter();
                            attention.Done(0x20, 0, 0);
                            Send(attention.ToArray());
                            break;
                        default:
                            var error = new TokenWriter();
                            error.Error(50000, 16, "The SQL Server stand-in does not serve TDS message type 0x" + type.ToString("X2") + ".");
                            error.Done(0x02, 0, 0);
                            Send(error.ToArray());
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // The client went away or sent something unreadable: end this connection only.
            }
            finally
            {
                client.Close();
            }
        }

        private void Login(byte[] m)
        {
            var reply = new TokenWriter();
            string user = LoginString(m, 40);
            string password = LoginString(m, 44, true);
            string database = LoginString(m, 68);
            bool integrated = (m[25] & 0x80) != 0;
            LoginData login = integrated ? null : data.Logins.FirstOrDefault(l => ServerData.Names.Equals(l.Name, user) && l.Password == password);
            // A LOGIN7 without a database name always opens master here, whereas SQL Server opens
            // the login's default database.
            DatabaseData db = data.FindDatabase(string.IsNullOrEmpty(database) ? "master" : database);
            if (login == null)
            {
                reply.Error(18456, 14, integrated
                    ? "Login failed. The SQL Server stand-in serves SQL logins only, not Integrated Security."
                    : "Login failed for user '" + user + "'.");
                reply.Done(0x02, 0, 0);
            }
            else if (db == null)
            {
                reply.Error(4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
                reply.Error(18456, 14, "Login failed for user '" + user + "'.");
                reply.Done(0x02, 0, 0);
            }
            else
            {
                session = new Session { Login = login.Name, Database = db.Name };
                reply.EnvChange(1, db.Name, "master");
                reply.Raw(0xE3, 0x08, 0x00, 0x07, 0x05, 0x09, 0x04, 0xD0, 0x00, 0x34, 0x00);
                reply.LoginAck();
                reply.Done(0x00, 0, 0);
            }
            Send(reply.ToArray());
        }

        /// <summary>A LOGIN7 string given by its offset/length pair at position pos.</summary>
        private static string LoginString(byte[] m, int pos, bool password = false)
        {
            int offset = BitConverter.ToUInt16(m, pos);
            int length = BitConverter.ToUInt16(m, pos + 2) * 2;
            var bytes = new byte[length];
            Array.Copy(m, offset, bytes, 0, length);
            if (password)
            {
                for (int i = 0; i < length; i++)
                {
                    int b = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
                }
            }
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>Length of the ALL_HEADERS block that starts a batch or an RPC.</summary>
        private static int SkipHeaders(byte[] m)
        {
            return m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0;
        }

        private void Rpc(byte[] m)
        {
            var reader = new BinaryReader(new MemoryStream(m));
            reader.ReadBytes(SkipHeaders(m));
            int nameLength = reader.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? (reader.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(reader.ReadBytes(nameLength * 2));
            reader.ReadUInt16();
            var values = new List<KeyValuePair<string, object>>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                // The parameter status flags are read and dropped, so output parameters are never
                // sent back, unlike SQL Server, which returns them as RETURNVALUE tokens.
                reader.ReadByte();
                values.Add(new KeyValuePair<string, object>(name.TrimStart('@'), ReadValue(reader)));
            }
            if (!procedure.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
            {
                var error = new TokenWriter();
                error.Error(2812, 16, "The SQL Server stand-in serves only sp_executesql RPCs, not '" + procedure + "'.");
                error.Done(0x02, 0, 0);
                Send(error.ToArray());
                return;
            }
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // The second sp_executesql argument, the parameter declaration list, is skipped and
            // never checked against the values, where SQL Server rejects values that do not match
            // their declarations.
            foreach (KeyValuePair<string, object> v in values.Skip(2))
            {
                parameters[v.Key] = v.Value;
            }
            Execute(values[0].Value as string ?? "", parameters);
        }

        /// <summary>Reads one RPC parameter's TYPE_INFO and value.</summary>
        private static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0xE7:
                case 0xEF:
                case 0xA7:
                case 0xAF:
                    bool wide = type == 0xE7 || type == 0xEF;
                    int maxLength = r.ReadUInt16();
                    r.ReadBytes(5);
                    byte[] bytes;
                    if (maxLength == 0xFFFF)
                    {
                        bytes = ReadPlp(r);
                    }
                    else
                    {
                        int length = r.ReadUInt16();
                        bytes = length == 0xFFFF ? null : r.ReadBytes(length);
                    }
                    // Non-Unicode strings are decoded with the process default code page and the
                    // five collation bytes read above are ignored, whereas SQL Server decodes by
                    // the collation sent with the value.
                    return bytes == null ? null : (wide ? Encoding.Unicode : Encoding.Default).GetString(bytes);
                case 0x63:
                case 0x23:
                    r.ReadInt32();
                    r.ReadBytes(5);
                    int textLength = r.ReadInt32();
                    return textLength == -1 ? null : (type == 0x63 ? Encoding.Unicode : Encoding.Default).GetString(r.ReadBytes(textLength));
                case 0x68:
                case 0x26:
                    r.ReadByte();
                    int size = r.ReadByte();
                    if (size == 0)
                    {
                        return null;
                    }
                    byte[] v = r.ReadBytes(size);
                    if (type == 0x68)
                    {
                        return v[0] != 0;
                    }
                    return size == 1 ? v[0] : size == 2 ? BitConverter.ToInt16(v, 0) : size == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
                case 0x32:
                    return r.ReadByte() != 0;
                case 0x38:
                    return r.ReadInt32();
                default:
                    throw new InvalidDataException("RPC parameter type 0x" + type.ToString("X2") + " is not served.");
            }
        }

        private static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue)
            {
                return null;
            }
            var result = new MemoryStream();
            int chunk;
            while ((chunk = r.ReadInt32()) != 0)
            {
                result.Write(r.ReadBytes(chunk), 0, chunk);
            }
            return result.ToArray();
        }

        private void Execute(string sql, Dictionary<string, object> parameters)
        {
            var reply = new TokenWriter();
            try
            {
                ResultSet result = handler.Execute(session, sql, parameters);
                if (result.Columns != null)
                {
                    reply.Result(result);
                    reply.Done(0x10, 0xC1, result.Rows.Count);
                }
                else
                {
                    reply.Done(0x10, 0xC5, result.RowCount);
                }
            }
            catch (Exception ex)
            {
                var sqlError = ex as StandInException;
                reply = new TokenWriter();
                // Every failure goes out as class 16 with line number 1, while SQL Server reports
                // each error at its own severity and line.
                reply.Error(sqlError != null ? sqlError.Number : 50000, 16, sqlError != null ? ex.Message : "The SQL Server stand-in failed: " + ex.Message);
                reply.Done(0x02, 0, 0);
            }
            Send(reply.ToArray());
        }

        /// <summary>Reads one whole message; null when the client closed the connection.</summary>
        private byte[] ReadMessage(out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadFully(header, 8))
                {
                    return null;
                }
                type = header[0];
                int length = (header[2] << 8) | header[3];
                var body = new byte[length - 8];
                if (!ReadFully(body, body.Length))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
                // Status 0x01 ends the message; 0x08 (connection reset) needs no answer of its own.
                if ((header[1] & 0x01) != 0)
                {
                    // A message carrying the reset-connection status leaves the session, including
                    // its current database, as it was, whereas SQL Server resets session state
                    // before running that request.
                    return message.ToArray();
                }
            }
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>Sends one reply message (type 0x04), split into packets.</summary>
        private void Send(byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                // Replies are always split at 4096 bytes, and no packet-size ENVCHANGE is sent,
                // unlike SQL Server, which honours the packet size the client asks for in LOGIN7.
                int chunk = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + chunk >= payload.Length;
                var packet = new byte[chunk + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[4] = (byte)(spid >> 8);
                packet[5] = (byte)spid;
                packet[6] = packetId++;
                Array.Copy(payload, offset, packet, 8, chunk);
                stream.Write(packet, 0, packet.Length);
                offset += chunk;
            }
            while (offset < payload.Length);
            stream.Flush();
        }
    }

    public class Session
    {
        public string Login;
        public string Database;
    }

    public enum WireType
    {
        NVarChar,
        Int,
        Bit
    }

    public class ResultColumn
    {
        public string Name;
        public WireType Type;
        public bool Nullable = true;

        public ResultColumn(string name, WireType type, bool nullable = true)
        {
            Name = name;
            Type = type;
            Nullable = nullable;
        }
    }

    /// <summary>A result set, or with Columns null the row count of a statement without one.</summary>
    public class ResultSet
    {
        public List<ResultColumn> Columns;
        public List<object[]> Rows = new List<object[]>();
        public int RowCount;
    }

    /// <summary>A failure reported to the client as an ERROR token of class 16.</summary>
    public class StandInException : Exception
    {
        public int Number;

        public StandInException(int number, string message) : base(message)
        {
            Number = number;
        }
    }

    /// <summary>Builds the token stream of one reply.</summary>
    internal class TokenWriter
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream ms = new MemoryStream();
        private readonly BinaryWriter w;

        public TokenWriter()
        {
            w = new BinaryWriter(ms);
        }

        public byte[] ToArray()
        {
            w.Flush();
            return ms.ToArray();
        }

        public void Raw(params byte[] bytes)
        {
            w.Write(bytes);
        }

        private void BVarChar(string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
            w.Write(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        public void LoginAck()
        {
            const string program = "Microsoft SQL Server";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + 2 * program.Length + 4));
            w.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
            BVarChar(program);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        }

        public void Error(int number, byte errorClass, string message)
        {
            const string server = "SqlServerStandIn";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4));
            w.Write(number);
            w.Write((byte)1);
            w.Write(errorClass);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            BVarChar("");
            w.Write(1);
        }

        public void Done(ushort status, ushort command, long count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        /// <summary>COLMETADATA and the ROW tokens; nvarchar columns longer than 4000 characters go as nvarchar(max).</summary>
        public void Result(ResultSet rs)
        {
            int n = rs.Columns.Count;
            var maxBytes = new int[n];
            for (int i = 0; i < n; i++)
            {
                int longest = rs.Rows.Select(r => r[i] as string).Where(s => s != null).Select(s => s.Length * 2).DefaultIfEmpty(0).Max();
                // Column lengths come from the longest value in this reply, never below 256 bytes,
                // with anything over 8000 bytes sent as nvarchar(max). SQL Server reports the
                // declared length of the column, so the same query can report different metadata
                // here depending on the rows returned.
                maxBytes[i] = longest > 8000 ? -1 : Math.Max(256, longest);
            }
            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                ResultColumn c = rs.Columns[i];
                w.Write(0);
                bool nullable = c.Nullable || c.Type == WireType.NVarChar;
                w.Write((ushort)(nullable ? 0x01 : 0x00));
                switch (c.Type)
                {
                    case WireType.Int:
                        w.Write(nullable ? new byte[] { 0x26, 0x04 } : new byte[] { 0x38 });
                        break;
                    case WireType.Bit:
                        w.Write(nullable ? new byte[] { 0x68, 0x01 } : new byte[] { 0x32 });
                        break;
                    default:
                        w.Write((byte)0xE7);
                        w.Write((ushort)(maxBytes[i] < 0 ? 0xFFFF : maxBytes[i]));
                        w.Write(Collation);
                        break;
                }
                BVarChar(c.Name);
            }
            foreach (object[] row in rs.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    ResultColumn c = rs.Columns[i];
                    object value = row[i];
                    bool nullable = c.Nullable || c.Type == WireType.NVarChar;
                    switch (c.Type)
                    {
                        case WireType.Int:
                            if (nullable)
                            {
                                w.Write((byte)(value == null ? 0 : 4));
                            }
                            if (value != null || !nullable)
                            {
                                w.Write(Convert.ToInt32(value ?? 0));
                            }
                            break;
                        case WireType.Bit:
                            if (nullable)
                            {
                                w.Write((byte)(value == null ? 0 : 1));
                            }
                            if (value != null || !nullable)
                            {
                                w.Write((byte)(Convert.ToBoolean(value ?? false) ? 1 : 0));
                            }
                            break;
                        default:
                            byte[] text = value == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(value));
                            if (maxBytes[i] < 0)
                            {
                                w.Write(text == null ? ulong.MaxValue : (ulong)text.Length);
                                if (text != null)
                                {
                                    if (text.Length > 0)
                                    {
                                        w.Write(text.Length);
                                        w.Write(text);
                                    }
                                    w.Write(0);
                                }
                            }
                            else
                            {
                                w.Write((ushort)(text == null ? 0xFFFF : text.Length));
                                if (text != null)
                                {
                                    w.Write(text);
                                }
                            }
                            break;
                    }
                }
            }
        }
    }
}
