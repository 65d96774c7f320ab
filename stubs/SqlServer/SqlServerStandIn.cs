// Stand-in for Microsoft SQL Server, which cannot be had on these machines. It listens on
// 127.0.0.1 and speaks just enough TDS 7.4 for System.Data.SqlClient to log in (any login is
// accepted, with no encryption), look a name up in sys.databases and drop that database. The
// database names it holds are given on its command line and live in memory:
//     mono SqlServerStandIn.exe [port, 1433 by default] [database name]...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    public class Server
    {
        // Message types of the protocol, and the tokens of the server's replies.
        const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Login7 = 0x10, PreLogin = 0x12;
        const byte ColMetadata = 0x81, Error = 0xAA, LoginAck = 0xAD, Row = 0xD1, EnvChange = 0xE3, Done = 0xFD, DoneProc = 0xFE;
        // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, case-, kana- and width-insensitive, sort 52.
        static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly TcpListener _listener;
        readonly Dictionary<string, int> _databases = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        readonly DateTime _created = DateTime.Now;

        public Server(int port, IEnumerable<string> databases)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            foreach (string name in databases)
                _databases[name] = _databases.Count + 5;
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public bool Holds(string database)
        {
            lock (_databases)
                return _databases.ContainsKey(database);
        }

        public static void Main(string[] args)
        {
            Server server = new Server(args.Length > 0 ? int.Parse(args[0]) : 1433, args.Skip(1));
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, holding: {1}", server.Port, string.Join(", ", args.Skip(1)));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = _listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { } // the listener was stopped
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                        if (type == PreLogin)
                            WritePreLogin(w);
                        else if (type == Login7)
                            WriteLogin(w);
                        else if (type == SqlBatch)
                            Execute(w, Done, Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0), message.Length - BitConverter.ToInt32(message, 0)), null);
                        else if (type == Rpc)
                            ExecuteRpc(w, message);
                        else
                            WriteError(w, Done, 40000, "The SQL Server stand-in does not support message type " + type + ".");
                        WritePacket(stream, reply.ToArray());
                    }
                }
                catch (IOException) { } // the client went away
            }
        }

        // A message may span several packets; the last one has the end-of-message bit set.
        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                if (!ReadFully(stream, header))
                {
                    type = 0;
                    return null;
                }
                byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(stream, payload))
                    throw new IOException("The connection closed inside a packet.");
                message.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, got; read < buffer.Length; read += got)
                if ((got = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        static void WritePacket(Stream stream, byte[] payload)
        {
            int length = payload.Length + 8;
            // The whole reply goes into one packet whatever its size, whereas SQL Server splits
            // replies at the packet size agreed at login.
            byte[] header = { Reply, 0x01, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 };
            stream.Write(header, 0, header.Length);
            stream.Write(payload, 0, payload.Length);
        }

        // Options VERSION (12.0.2000) and ENCRYPTION (not supported, so no TLS), then the terminator.
        static void WritePreLogin(BinaryWriter w)
        {
            w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF });
            w.Write(new byte[] { 12, 0, 0x07, 0xD0, 0, 0 });
            w.Write((byte)0x02);
        }

        /// <summary>
        /// Login succeeds without checking the user, password or initial database, where SQL Server
        /// refuses an unknown login or a database it cannot open. The reply also reports only the
        /// collation, while SQL Server reports the current database, language and packet size as
        /// well.
        /// </summary>
        static void WriteLogin(BinaryWriter w)
        {
            WriteToken(w, LoginAck, t =>
            {
                t.Write((byte)1); // T-SQL
                t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
                WriteBVarChar(t, "SQL Server stand-in");
                t.Write(new byte[] { 12, 0, 0x07, 0xD0 });
            });
            WriteToken(w, EnvChange, t =>
            {
                t.Write((byte)7); // SQL collation: the new one, then an empty old one
                t.Write((byte)DefaultCollation.Length);
                t.Write(DefaultCollation);
                t.Write((byte)0);
            });
            WriteDone(w, Done, 0x0000, 0, 0);
        }

        // Only sp_executesql is served: its statement, its parameter list, then the parameters.
        void ExecuteRpc(BinaryWriter w, byte[] message)
        {
            int pos = BitConverter.ToInt32(message, 0);
            if (BitConverter.ToUInt16(message, pos) != 0xFFFF || BitConverter.ToUInt16(message, pos + 2) != 10)
            {
                WriteError(w, DoneProc, 2812, "The SQL Server stand-in runs no stored procedure but sp_executesql.");
                return;
            }
            pos += 6; // procedure id and option flags
            List<string> values = new List<string>();
            Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (pos < message.Length)
            {
                string name = Encoding.Unicode.GetString(message, pos + 1, message[pos] * 2);
                pos += 1 + message[pos] * 2 + 1; // name and status flags
                if (message[pos] != 0xE7)
                {
                    WriteError(w, DoneProc, 8016, "The SQL Server stand-in takes only nvarchar parameters.");
                    return;
                }
                ushort maxLength = BitConverter.ToUInt16(message, pos + 1);
                pos += 8; // type, maximum length and collation
                string value = maxLength == 0xFFFF ? ReadPlp(message, ref pos) : ReadNVarChar(message, ref pos);
                values.Add(value);
                parameters[name] = value;
            }
            Execute(w, DoneProc, values[0], parameters);
        }

        static string ReadNVarChar(byte[] message, ref int pos)
        {
            ushort length = BitConverter.ToUInt16(message, pos);
            pos += 2;
            if (length == 0xFFFF)
                return null;
            pos += length;
            return Encoding.Unicode.GetString(message, pos - length, length);
        }

        // nvarchar(max) comes as a total length, then chunks each with its length, then a zero.
        static string ReadPlp(byte[] message, ref int pos)
        {
            ulong total = BitConverter.ToUInt64(message, pos);
            pos += 8;
            if (total == ulong.MaxValue)
                return null;
            MemoryStream text = new MemoryStream();
            for (int chunk; (chunk = BitConverter.ToInt32(message, pos)) > 0; pos += chunk)
            {
                pos += 4;
                text.Write(message, pos, chunk);
            }
            pos += 4;
            return Encoding.Unicode.GetString(text.ToArray());
        }

        void Execute(BinaryWriter w, byte done, string sql, Dictionary<string, string> parameters)
        {
            // Only these two statement shapes are understood, and the SELECT only through
            // sp_executesql with its parameter, where SQL Server parses any T-SQL.
            Match select = Regex.Match(sql.Trim(), @"^SELECT name, database_id, create_date FROM sys\.databases where name = (@\w+)$", RegexOptions.IgnoreCase);
            Match drop = Regex.Match(sql.Trim(), @"^DROP DATABASE \[((?:[^\]]|\]\])+)\]$", RegexOptions.IgnoreCase);
            if (select.Success && parameters != null && parameters.ContainsKey(select.Groups[1].Value))
                WriteDatabase(w, done, parameters[select.Groups[1].Value]);
            else if (drop.Success)
                DropDatabase(w, done, drop.Groups[1].Value.Replace("]]", "]"));
            else
                WriteError(w, done, 40000, "The SQL Server stand-in does not support this statement: " + sql);
        }

        void WriteDatabase(BinaryWriter w, byte done, string name)
        {
            KeyValuePair<string, int>[] found;
            lock (_databases)
                found = _databases.Where(d => name != null && _databases.Comparer.Equals(d.Key, name)).ToArray();
            w.Write(ColMetadata);
            w.Write((ushort)3);
            w.Write(0); // user type
            w.Write((ushort)0); // flags
            w.Write((byte)0xE7); // nvarchar(128)
            w.Write((ushort)256);
            w.Write(DefaultCollation);
            WriteBVarChar(w, "name");
            w.Write(0);
            w.Write((ushort)0);
            w.Write((byte)0x38); // int
            WriteBVarChar(w, "database_id");
            w.Write(0);
            w.Write((ushort)0);
            w.Write((byte)0x3D); // datetime
            WriteBVarChar(w, "create_date");
            foreach (KeyValuePair<string, int> database in found)
            {
                w.Write(Row);
                w.Write((ushort)(database.Key.Length * 2));
                w.Write(database.Key.ToCharArray());
                w.Write(database.Value);
                // datetime: days since 1900-01-01, then three-hundredths of a second since midnight
                w.Write((int)(_created.Date - new DateTime(1900, 1, 1)).TotalDays);
                w.Write((uint)(_created.TimeOfDay.TotalMilliseconds * 3 / 10));
            }
            WriteDone(w, done, 0x0010, 0xC1, found.Length);
        }

        void DropDatabase(BinaryWriter w, byte done, string name)
        {
            bool dropped;
            // The name is removed even while another connection uses it, whereas SQL Server
            // refuses to drop a database that is in use.
            lock (_databases)
                dropped = _databases.Remove(name);
            if (dropped)
                WriteDone(w, done, 0x0000, 0, 0);
            else
                WriteError(w, done, 3701, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
        }

        static void WriteError(BinaryWriter w, byte done, int number, string message)
        {
            WriteToken(w, Error, t =>
            {
                t.Write(number);
                t.Write((byte)1); // state
                t.Write((byte)16); // class: an error the user can correct
                t.Write((ushort)message.Length);
                t.Write(message.ToCharArray());
                WriteBVarChar(t, Environment.MachineName);
                WriteBVarChar(t, "");
                t.Write(1); // line number
            });
            WriteDone(w, done, 0x0002, 0, 0);
        }

        static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }

        // A token with a length: the token byte, the body's length, then the body.
        static void WriteToken(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            w.Write(token);
            MemoryStream buffer = new MemoryStream();
            body(new BinaryWriter(buffer, Encoding.Unicode));
            w.Write((ushort)buffer.Length);
            w.Write(buffer.ToArray());
        }

        static void WriteBVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(text.ToCharArray());
        }
    }
}
