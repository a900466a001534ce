// Stand-in for SQL Server: answers SqlClient's TDS 7.4 on a loopback port (PRELOGIN without
// encryption, LOGIN7, SQL batches, and RPC requests for sp_executesql and PROC_Update) and runs
// the SQL on the SQLite database in Database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly TcpListener _listener;
        private readonly Database _database;

        public TdsServer(int port, string databaseFile)
        {
            _database = new Database(databaseFile);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (Stream stream = client.GetStream())
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(stream, out type)) != null)
                {
                    BinaryWriter w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    // Only PRELOGIN, LOGIN7, SQL batch and RPC messages are answered with tokens.
                    // Any other type, an attention among them, gets a reply with no tokens,
                    // whereas SQL Server acknowledges an attention with a DONE token.
                    if (type == 0x12) PreLogin(w);
                    else if (type == 0x10) Login(w, BitConverter.ToInt32(message, 8));
                    else if (type == 0x01 || type == 0x03)
                    {
                        // A batch and a call start with ALL_HEADERS, whose first 4 bytes are its length.
                        int headers = BitConverter.ToInt32(message, 0);
                        if (type == 0x01) Run(w, Encoding.Unicode.GetString(message, headers, message.Length - headers), new Dictionary<string, object>(), false);
                        else Rpc(w, new BinaryReader(new MemoryStream(message, headers, message.Length - headers), Encoding.Unicode));
                    }
                    Send(stream, ((MemoryStream)w.BaseStream).ToArray());
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (ReadFully(stream, header))
            {
                type = header[0];
                byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, data)) break;
                message.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
            return null;
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) <= 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Sends a reply as tabular-result packets, the last marked end of message.
        /// </summary>
        private static void Send(Stream stream, byte[] payload)
        {
            byte id = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + length == payload.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = id++;
                Array.Copy(payload, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < payload.Length);
        }

        private static void PreLogin(BinaryWriter w)
        {
            // VERSION 11.0, ENCRYPTION not supported, INSTOPT matched, MARS off.
            w.Write(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                11, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 });
        }

        /// <summary>
        /// Every LOGIN7 is accepted without its user name or password being read, unlike SQL
        /// Server, which checks them and answers a failed login with an error. The database and
        /// version sent back are fixed, and the packet size is echoed.
        /// </summary>
        private static void Login(BinaryWriter w, int packetSize)
        {
            EnvChange(w, 1, BVarChar("BHIT"), BVarChar("master"));
            EnvChange(w, 7, new byte[] { 5 }.Concat(Collation), new byte[] { 0 });
            EnvChange(w, 4, BVarChar(packetSize.ToString()), BVarChar(packetSize.ToString()));
            byte[] name = BVarChar("Microsoft SQL Server");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + name.Length + 4));
            w.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
            w.Write(name);
            w.Write(new byte[] { 11, 0, 0, 0 });
            Done(w, 0xFD, 0, 0);
        }

        private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }

        private static byte[] BVarChar(string s)
        {
            return new byte[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>
        /// One remote procedure call: sp_executesql (id 10) runs its statement with its named
        /// parameters, PROC_Update runs the SQL text of its @cmd argument.
        /// </summary>
        private void Rpc(BinaryWriter w, BinaryReader r)
        {
            ushort nameLength = r.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : new string(r.ReadChars(nameLength));
            r.ReadUInt16();
            List<object> values = new List<object>();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = new string(r.ReadChars(r.ReadByte()));
                r.ReadByte();
                object value = ReadValue(r);
                values.Add(value);
                if (name.Length > 0) parameters[name] = value;
            }
            // Only sp_executesql and procedures whose name ends in PROC_Update are run. Any other
            // name is answered as unknown, whereas SQL Server runs each stored procedure that
            // exists.
            if (procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                parameters.Remove("@stmt");
                parameters.Remove("@params");
                Run(w, (string)values[0], parameters, true);
            }
            else if (procedure.EndsWith("PROC_Update", StringComparison.OrdinalIgnoreCase))
            {
                Run(w, (string)values[0], new Dictionary<string, object>(), true);
            }
            else
            {
                Error(w, "Could not find stored procedure '" + procedure + "'.");
                Done(w, 0xFE, 0x02, 0);
            }
        }

        /// <summary>
        /// A parameter's TYPE_INFO and value: int types (INTN) and nvarchar, nvarchar(max) as PLP.
        /// </summary>
        private static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            if (type == 0x26)
            {
                r.ReadByte();
                switch (r.ReadByte())
                {
                    case 0: return DBNull.Value;
                    case 1: return (int)r.ReadByte();
                    case 2: return (int)r.ReadInt16();
                    case 4: return r.ReadInt32();
                    default: return r.ReadInt64();
                }
            }
            // Parameters of any type but INTN and NVARCHAR throw here, while SQL Server accepts
            // the other TDS types.
            if (type != 0xE7) throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            ushort maxLength = r.ReadUInt16();
            r.ReadBytes(Collation.Length);
            if (maxLength != 0xFFFF)
            {
                ushort length = r.ReadUInt16();
                return length == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            if (r.ReadUInt64() == ulong.MaxValue) return DBNull.Value;
            MemoryStream text = new MemoryStream();
            for (uint chunk; (chunk = r.ReadUInt32()) > 0; )
            {
                text.Write(r.ReadBytes((int)chunk), 0, (int)chunk);
            }
            return Encoding.Unicode.GetString(text.ToArray());
        }

        /// <summary>
        /// Runs a statement; its result sets go out as COLMETADATA and ROW tokens, then DONE (or
        /// DONEINPROC and DONEPROC within a call) with the row count, or an ERROR token.
        /// </summary>
        private void Run(BinaryWriter w, string sql, Dictionary<string, object> parameters, bool inProc)
        {
            int count;
            List<ResultSet> results;
            try
            {
                results = _database.Execute(sql, parameters, out count);
            }
            catch (Exception e)
            {
                Error(w, e.Message);
                Done(w, (byte)(inProc ? 0xFE : 0xFD), 0x02, 0);
                return;
            }
            foreach (ResultSet result in results)
            {
                WriteResult(w, result);
            }
            if (inProc)
            {
                Done(w, 0xFF, 0x11, count);
                w.Write((byte)0x79);
                w.Write(0);
                Done(w, 0xFE, 0x00, 0);
            }
            else
            {
                Done(w, 0xFD, 0x10, count);
            }
        }

        private static void WriteResult(BinaryWriter w, ResultSet result)
        {
            w.Write((byte)0x81);
            w.Write((ushort)result.Names.Length);
            for (int i = 0; i < result.Names.Length; i++)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                switch (result.Kinds[i])
                {
                    case ColumnKind.Int: w.Write(new byte[] { 0x26, 4 }); break;
                    case ColumnKind.Float: w.Write(new byte[] { 0x6D, 8 }); break;
                    case ColumnKind.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
                    default: w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); break;
                }
                w.Write(BVarChar(result.Names[i]));
            }
            foreach (object[] row in result.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    WriteValue(w, result.Kinds[i], row[i]);
                }
            }
        }

        private static void WriteValue(BinaryWriter w, ColumnKind kind, object value)
        {
            if (kind == ColumnKind.Text)
            {
                if (value == null)
                {
                    w.Write(ulong.MaxValue);
                    return;
                }
                byte[] text = Encoding.Unicode.GetBytes((string)value);
                w.Write((ulong)text.Length);
                if (text.Length > 0)
                {
                    w.Write(text.Length);
                    w.Write(text);
                }
                w.Write(0);
            }
            else if (value == null)
            {
                w.Write((byte)0);
            }
            else if (kind == ColumnKind.Int)
            {
                w.Write((byte)4);
                w.Write((int)value);
            }
            else if (kind == ColumnKind.Float)
            {
                w.Write((byte)8);
                w.Write((double)value);
            }
            else
            {
                // Days since 1900-01-01 and the time of day in 1/300 seconds.
                DateTime date = (DateTime)value;
                w.Write((byte)8);
                w.Write((int)(date.Date - new DateTime(1900, 1, 1)).TotalDays);
                w.Write((int)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
            }
        }

        private static void Error(BinaryWriter w, string message)
        {
            byte[] server = BVarChar("BHIT");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + server.Length + 1 + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write(server);
            w.Write((byte)0);
            w.Write(1);
        }

        private static void Done(BinaryWriter w, byte token, ushort status, int count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0xC1);
            w.Write((long)count);
        }
    }

    static class ByteArrays
    {
        public static byte[] Concat(this byte[] first, byte[] second)
        {
            byte[] both = new byte[first.Length + second.Length];
            first.CopyTo(both, 0);
            second.CopyTo(both, first.Length);
            return both;
        }
    }
}
