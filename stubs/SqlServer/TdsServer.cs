// Stand-in for the ProjectMate SQL Server: a small TDS 7.4 server. It accepts the client's pre-login
// and login without encryption and answers each stored procedure call (RPC, or a batch "exec name")
// with the result sets kept for that procedure in "<data>/<schema>.<name>.tsv", or with SQL Server's
// error 2812 when there is no such file. A data file holds result sets separated by an empty line:
// a header "Column:type" per column (int, bigint, bit, datetime, nvarchar), then tab-separated rows,
// NULL for a null value; lines starting with "#" are comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        private const byte ResponsePacket = 0x04, BatchPacket = 0x01, RpcPacket = 0x03, PreLoginPacket = 0x12;
        private readonly TcpListener listener;
        private readonly string dataFolder;

        public TdsServer(int port, string dataFolder)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.dataFolder = dataFolder;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                        Send(stream, Answer(type, message));
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(stream, header))
                    return null;
                type = header[0];
                var payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(stream, payload))
                    return null;
                message.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        private static void Send(Stream stream, byte[] message)
        {
            // Every response goes out in packets of at most 4096 bytes; the packet size the client
            // asks for at login is ignored, and SQL Server would use the negotiated size.
            const int size = 4096 - 8;
            for (int offset = 0, id = 1; offset < message.Length || offset == 0; offset += size, id++)
            {
                int length = Math.Min(size, message.Length - offset);
                bool last = offset + length >= message.Length;
                var header = new byte[] { ResponsePacket, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, (byte)id, 0 };
                stream.Write(header, 0, 8);
                stream.Write(message, offset, length);
                if (last)
                    break;
            }
        }

        private byte[] Answer(byte type, byte[] message)
        {
            var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            if (type == PreLoginPacket)
            {
                // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then their data
                w.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF });
                w.Write(new byte[] { 16, 0, 0x07, 0xE2, 0, 0, 2, 0, 0 });
            }
            else if (type == RpcPacket || type == BatchPacket)
            {
                // No parameter of the call is read, so every call of a procedure gets the same
                // data file whatever its arguments; any batch text is taken as a procedure name,
                // which SQL Server would instead parse and run as T-SQL.
                Procedure(w, ProcedureName(type, message));
            }
            else
            {
                // LOGIN7: ENVCHANGE with the server's collation (the one of its nvarchar columns; the client
                // needs it to send string parameters), LOGINACK (T-SQL, TDS 7.4, server name and version), then DONE
                string name = "Microsoft SQL Server";
                // Any other packet type gets this reply, with no check of the user name or
                // password, whereas SQL Server refuses a bad login; no database, language or
                // packet-size ENVCHANGE is sent.
                w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
                w.Write((byte)0xAD);
                w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
                w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)name.Length });
                w.Write(name.ToCharArray());
                w.Write(new byte[] { 16, 0, 0x07, 0xE2 });
                Done(w, 0xFD, 0, 0);
            }
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        /// <summary>Skips ALL_HEADERS; an RPC names its procedure, a batch is read as "exec name".</summary>
        private static string ProcedureName(byte type, byte[] message)
        {
            int offset = BitConverter.ToInt32(message, 0);
            if (type == BatchPacket)
            {
                string text = Encoding.Unicode.GetString(message, offset, message.Length - offset).Trim();
                return text.StartsWith("exec ", StringComparison.OrdinalIgnoreCase) ? text.Substring(5).Trim() : text;
            }
            int length = BitConverter.ToUInt16(message, offset);
            return length == 0xFFFF ? "procedure #" + BitConverter.ToUInt16(message, offset + 2)
                : Encoding.Unicode.GetString(message, offset + 2, length * 2);
        }

        private void Procedure(BinaryWriter w, string procedure)
        {
            // Only brackets are stripped, so a name without a schema looks for "name.tsv", whereas
            // SQL Server would resolve it through the default schema.
            string name = procedure.Replace("[", "").Replace("]", "");
            string file = Path.Combine(dataFolder, name + ".tsv");
            if (!File.Exists(file))
            {
                Error(w, 2812, string.Format("Could not find stored procedure '{0}'.", name));
                Done(w, 0xFD, 0x0002, 0);
                return;
            }

            var lines = File.ReadAllLines(file).Where(l => !l.StartsWith("#")).ToList();
            while (lines.Count > 0)
            {
                int end = lines.IndexOf("");
                var set = lines.Take(end < 0 ? lines.Count : end).ToList();
                lines = lines.Skip(set.Count + 1).ToList();
                if (set.Count > 0)
                    ResultSet(w, set[0].Split('\t').Select(c => c.Split(':')).ToList(), set.Skip(1).Select(r => r.Split('\t')).ToList());
            }
            // The return status is always 0, whereas SQL Server reports the value the procedure
            // returns.
            w.Write((byte)0x79);
            w.Write(0);
            Done(w, 0xFE, 0, 0);
        }

        private static void ResultSet(BinaryWriter w, List<string[]> columns, List<string[]> rows)
        {
            w.Write((byte)0x81);
            w.Write((ushort)columns.Count);
            foreach (var column in columns)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                switch (column[1])
                {
                    case "int": w.Write(new byte[] { 0x26, 4 }); break;
                    case "bigint": w.Write(new byte[] { 0x26, 8 }); break;
                    case "bit": w.Write(new byte[] { 0x68, 1 }); break;
                    case "datetime": w.Write(new byte[] { 0x6F, 8 }); break;
                    default: w.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
                }
                w.Write((byte)column[0].Length);
                w.Write(column[0].ToCharArray());
            }

            foreach (var row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < columns.Count; i++)
                    Value(w, columns[i][1], row[i] == "NULL" ? null : row[i]);
            }
            Done(w, 0xFF, 0x0011, rows.Count);
        }

        private static void Value(BinaryWriter w, string type, string value)
        {
            bool text = type != "int" && type != "bigint" && type != "bit" && type != "datetime";
            if (value == null)
            {
                if (text) w.Write((ushort)0xFFFF); else w.Write((byte)0);
                return;
            }
            switch (type)
            {
                case "int": w.Write((byte)4); w.Write(int.Parse(value)); break;
                case "bigint": w.Write((byte)8); w.Write(long.Parse(value)); break;
                case "bit": w.Write((byte)1); w.Write((byte)(value == "1" ? 1 : 0)); break;
                case "datetime":
                    var date = DateTime.Parse(value, CultureInfo.InvariantCulture);
                    w.Write((byte)8);
                    w.Write((int)(date.Date - new DateTime(1900, 1, 1)).TotalDays);
                    w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                default: w.Write((ushort)(value.Length * 2)); w.Write(value.ToCharArray()); break;
            }
        }

        private static void Error(BinaryWriter w, int number, string message)
        {
            string server = "127.0.0.1";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            w.Write(number);
            w.Write(new byte[] { 62, 16 });
            w.Write((ushort)message.Length);
            w.Write(message.ToCharArray());
            w.Write((byte)server.Length);
            w.Write(server.ToCharArray());
            w.Write((byte)0);
            w.Write(1);
        }

        private static void Done(BinaryWriter w, byte token, ushort status, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0xC1);
            w.Write(count);
        }
    }
}
