// Stand-in for Microsoft SQL Server, which cannot be had here. It listens on 127.0.0.1 only and
// speaks the part of the TDS protocol that Mono's SqlClient uses: pre-login without encryption,
// login (a wrong password gets error 18456), SQL batches and sp_executesql requests. Every
// statement goes to SQLite through Mono.Data.Sqlite, one database file per database name, after
// the T-SQL forms the project sends that SQLite lacks are translated (see SqlDialect).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class TdsServer : IDisposable
    {
        private readonly TcpListener cListener;
        public readonly string Folder, User, Password;

        public TdsServer(int port, string folder, string user, string password)
        {
            Folder = folder;
            User = user;
            Password = password;
            Directory.CreateDirectory(folder);
            cListener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)cListener.LocalEndpoint).Port; } }

        public void Start()
        {
            cListener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = cListener.AcceptTcpClient();
                        new Thread(() => new TdsSession(this, client).Run()) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { cListener.Stop(); }

        public static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn PORT FOLDER USER PASSWORD");
                Environment.Exit(2);
            }
            TdsServer server = new TdsServer(int.Parse(args[0]), args[1], args[2], args[3]);
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    internal class TdsSession
    {
        const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, Login7 = 16, PreLogin = 18;
        private readonly TdsServer cServer;
        private readonly TcpClient cClient;
        private readonly NetworkStream cStream;
        private int iPacketSize = 4096;
        private SqliteConnection cDb;
        private SqliteTransaction cTransaction;
        private int iLockTimeout = -1;          // SET LOCK_TIMEOUT in ms; -1 waits as long as a command may

        public TdsSession(TdsServer server, TcpClient client)
        {
            cServer = server;
            cClient = client;
            cStream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] message;
                while (ReadMessage(out type, out status, out message))
                {
                    // The reset-connection bit only rolls back an open transaction here; SQL
                    // Server also restores the rest of the session, such as the database chosen by
                    // USE and SET options like LOCK_TIMEOUT, which in this stub stay as they were.
                    if ((status & 0x08) != 0 && cTransaction != null)
                    {
                        // A pooled connection is being reused: leave no transaction open.
                        cTransaction.Rollback();
                        cTransaction = null;
                    }
                    switch (type)
                    {
                        case PreLogin: Send(PreLoginReply()); break;
                        case Login7: Send(LoginReply(message)); break;
                        case SqlBatch: Send(Execute(Encoding.Unicode.GetString(message, AllHeaders(message), message.Length - AllHeaders(message)), new List<SqliteParameter>())); break;
                        case Rpc: Send(ExecuteRpc(message)); break;
                        // An attention gets its acknowledging DONE, but nothing is cancelled: each
                        // request has already run to its end before the next message is read,
                        // where SQL Server stops the running request.
                        case Attention: Send(Done(0x20, 0)); break;
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception e) { Console.Error.WriteLine("SQL Server stand-in session ended: " + e); }
            finally
            {
                if (cDb != null) cDb.Dispose();
                cClient.Close();
            }
        }

        private bool ReadMessage(out byte type, out byte status, out byte[] message)
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            do
            {
                if (!ReadExactly(header, 8)) { message = null; return false; }
                type = header[0];
                status |= header[1];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(data, data.Length)) { message = null; return false; }
                body.Write(data, 0, data.Length);
            } while ((header[1] & 0x01) == 0);
            message = body.ToArray();
            return true;
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
            {
                n = cStream.Read(buffer, read, count - read);
                if (n == 0) return false;
            }
            return true;
        }

        private void Send(byte[] reply)
        {
            int offset = 0, packet = 1;
            do
            {
                int chunk = Math.Min(iPacketSize - 8, reply.Length - offset);
                bool last = offset + chunk == reply.Length;
                byte[] header = { Reply, (byte)(last ? 1 : 0), (byte)((chunk + 8) >> 8), (byte)(chunk + 8), 0, 51, (byte)packet++, 0 };
                cStream.Write(header, 0, 8);
                cStream.Write(reply, offset, chunk);
                offset += chunk;
            } while (offset < reply.Length);
        }

        private static int AllHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private static byte[] PreLoginReply()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then the data.
            return new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
                11, 0, 0x0C, 0x38, 0, 0, 2, 0, 0 };
        }

        private byte[] LoginReply(byte[] login)
        {
            iPacketSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(login, 8)));
            string user = LoginString(login, 40);
            // The client obscures the password: each byte had its nibbles swapped, then XOR 0xA5.
            byte[] pw = new byte[BitConverter.ToUInt16(login, 46) * 2];
            Array.Copy(login, BitConverter.ToUInt16(login, 44), pw, 0, pw.Length);
            for (int i = 0; i < pw.Length; i++) { int b = pw[i] ^ 0xA5; pw[i] = (byte)((b << 4 | b >> 4) & 0xFF); }
            string database = LoginString(login, 68);
            TokenWriter w = new TokenWriter();
            if (user != cServer.User || Encoding.Unicode.GetString(pw) != cServer.Password)
            {
                w.Error(18456, 14, "Login failed for user '" + user + "'.");
                w.Write(Done(0x02, 0));
                return w.ToArray();
            }
            // A database name with no file opens a new empty SQLite file, so any name logs in,
            // while SQL Server refuses a login to a database that does not exist.
            OpenDatabase(database == "" ? "master" : database);
            w.EnvChange(1, database, "master");
            w.Byte(0xE3); w.UShort(8); w.Byte(7); w.Byte(5); w.Bytes(new byte[] { 9, 4, 0xD0, 0, 0x34 }); w.Byte(0);
            w.EnvChange(4, iPacketSize.ToString(), "4096");
            byte[] name = Encoding.Unicode.GetBytes("SqlServerStandIn");
            w.Byte(0xAD); w.UShort(1 + 4 + 1 + name.Length + 4); w.Byte(1); w.Bytes(new byte[] { 0x74, 0, 0, 4 });
            w.Byte((byte)(name.Length / 2)); w.Bytes(name); w.Bytes(new byte[] { 11, 0, 0, 0 });
            w.Write(Done(0, 0));
            return w.ToArray();
        }

        private static string LoginString(byte[] login, int at)
        {
            return Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * 2);
        }

        private void OpenDatabase(string name)
        {
            if (cDb != null) cDb.Dispose();
            cTransaction = null;
            cDb = new SqliteConnection("Data Source=" + Path.Combine(cServer.Folder, name + ".db") + ";Version=3");
            cDb.Open();
        }

        /// <summary>sp_executesql: the statement, its declarations, then the named parameters.</summary>
        private byte[] ExecuteRpc(byte[] m)
        {
            int p = AllHeaders(m);
            ushort nameLength = BitConverter.ToUInt16(m, p);
            p += nameLength == 0xFFFF ? 4 : 2 + nameLength * 2;
            p += 2;
            string statement = null;
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            for (int i = 0; p < m.Length; i++)
            {
                string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
                p += 1 + m[p] * 2 + 1;
                object value = RpcValue(m, ref p);
                // The second value, the parameter declarations, is read and discarded, so no
                // declared type or length is applied to the values as SQL Server would apply it.
                if (i == 0) statement = (string)value;
                else if (i > 1) parameters.Add(new SqliteParameter(name, value));
            }
            return Execute(statement, parameters);
        }

        private static object RpcValue(byte[] m, ref int p)
        {
            byte type = m[p++];
            switch (type)
            {
                case 0x26: case 0x68: // INTN, BITN
                    p++;
                    int n = m[p++];
                    long v = 0;
                    for (int i = n - 1; i >= 0; i--) v = v << 8 | m[p + i];
                    p += n;
                    return n == 0 ? (object)DBNull.Value : type == 0x68 ? (object)(v != 0) : v;
                case 0xA5: case 0xAD: case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                    ushort max = BitConverter.ToUInt16(m, p);
                    p += 2;
                    bool text = type == 0xE7 || type == 0xEF || type == 0xA7 || type == 0xAF;
                    if (text) p += 5;
                    byte[] bytes;
                    if (max == 0xFFFF)
                    {
                        ulong total = BitConverter.ToUInt64(m, p);
                        p += 8;
                        if (total == ulong.MaxValue) return DBNull.Value;
                        MemoryStream plp = new MemoryStream();
                        for (int chunk; (chunk = BitConverter.ToInt32(m, p)) != 0; p += chunk) { p += 4; plp.Write(m, p, chunk); }
                        p += 4;
                        bytes = plp.ToArray();
                    }
                    else
                    {
                        ushort len = BitConverter.ToUInt16(m, p);
                        p += 2;
                        if (len == 0xFFFF) return DBNull.Value;
                        bytes = new byte[len];
                        Array.Copy(m, p, bytes, 0, len);
                        p += len;
                    }
                    if (!text) return bytes;
                    // Non-Unicode char and varchar bytes are read as UTF-8, not in the code page
                    // of the collation the client sent, as SQL Server reads them.
                    return type >= 0xE7 ? Encoding.Unicode.GetString(bytes) : Encoding.UTF8.GetString(bytes);
                case 0x22: case 0x23: case 0x63: // IMAGE, TEXT, NTEXT
                    p += type == 0x22 ? 4 : 9;
                    int length = BitConverter.ToInt32(m, p);
                    p += 4;
                    if (length == -1) return DBNull.Value;
                    byte[] data = new byte[length];
                    Array.Copy(m, p, data, 0, length);
                    p += length;
                    return type == 0x22 ? (object)data : type == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.UTF8.GetString(data);
                default:
                    // Datetime, decimal, float, GUID and other parameter types end here, though
                    // SQL Server accepts them.
                    throw new NotSupportedException("RPC parameter type 0x" + type.ToString("X2"));
            }
        }

        /// <summary>Runs a batch; each statement's rows or row count goes back in one reply.</summary>
        private byte[] Execute(string sql, List<SqliteParameter> parameters)
        {
            TokenWriter w = new TokenWriter();
            long affected = 0;
            try
            {
                foreach (SqlDialect.Statement s in SqlDialect.Split(sql))
                {
                    affected += Run(s, parameters, w);
                }
                // The row counts of all non-query statements are summed into this one final DONE,
                // where SQL Server sends a DONE for each statement.
                w.Write(Done(0x10, affected));
            }
            catch (Exception e)
            {
                SqliteException se = e as SqliteException;
                bool busy = se != null && (se.ErrorCode == SQLiteErrorCode.Busy || se.ErrorCode == SQLiteErrorCode.Locked);
                // Any error other than a lock wait goes back as number 102, SQL Server's
                // syntax-error number, with SQLite's own message, where SQL Server gives each
                // error its own number and text.
                w.Error(busy ? 1222 : 102, 16, busy ? "Lock request time out period exceeded." : e.Message);
                w.Write(Done(0x02, 0));
            }
            return w.ToArray();
        }

        private long Run(SqlDialect.Statement s, List<SqliteParameter> parameters, TokenWriter w)
        {
            switch (s.Kind)
            {
                case SqlDialect.Kind.Use: OpenDatabase(s.Sql); return 0;
                case SqlDialect.Kind.LockTimeout: iLockTimeout = int.Parse(s.Sql); return 0;
                case SqlDialect.Kind.Begin: cDb.DefaultTimeout = LockWait(); cTransaction = cDb.BeginTransaction(); return 0;
                // COMMIT or ROLLBACK with no open transaction succeeds silently here, unlike SQL
                // Server, which raises error 3902 or 3903.
                case SqlDialect.Kind.Commit: if (cTransaction != null) cTransaction.Commit(); cTransaction = null; return 0;
                case SqlDialect.Kind.Rollback: if (cTransaction != null) cTransaction.Rollback(); cTransaction = null; return 0;
                case SqlDialect.Kind.WriteText: case SqlDialect.Kind.UpdateText: return WriteText(s, parameters);
                case SqlDialect.Kind.UpdateElseInsert:
                    long updated = NonQuery(s.Sql, parameters);
                    return updated != 0 ? updated : NonQuery(s.Insert, parameters);
            }
            using (SqliteCommand c = Command(s.Sql, parameters))
            using (SqliteDataReader r = c.ExecuteReader())
            {
                if (r.FieldCount == 0)
                {
                    return r.RecordsAffected < 0 ? 0 : r.RecordsAffected;
                }
                List<object[]> rows = new List<object[]>();
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
                w.Results(r, rows);
                w.Write(Done(0x11, rows.Count, 0xC1));
                return 0;
            }
        }

        private SqliteCommand Command(string sql, List<SqliteParameter> parameters)
        {
            SqliteCommand c = new SqliteCommand(sql, cDb, cTransaction);
            c.CommandTimeout = LockWait();
            foreach (SqliteParameter p in parameters) if (sql.Contains(p.ParameterName)) c.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value));
            return c;
        }

        /// <summary>SQLite retries a locked table for a command's timeout, in whole seconds.</summary>
        private int LockWait()
        {
            // A SET LOCK_TIMEOUT of -1 becomes a 60-second wait rather than an unlimited one, and
            // other values round up to whole seconds, so 0, which makes SQL Server fail at once,
            // waits 1 second here, and 1500 waits 2.
            return iLockTimeout < 0 ? 60 : Math.Max(1, (iLockTimeout + 999) / 1000);
        }

        private long NonQuery(string sql, List<SqliteParameter> parameters)
        {
            using (SqliteCommand c = Command(sql, parameters)) return c.ExecuteNonQuery();
        }

        /// <summary>
        /// WRITETEXT replaces an image value, UPDATETEXT inserts bytes at an offset; the text
        /// pointer is the row's rowid.
        /// </summary>
        private long WriteText(SqlDialect.Statement s, List<SqliteParameter> parameters)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (SqliteParameter p in parameters) values[p.ParameterName] = p.Value;
            long rowid = long.Parse(Encoding.ASCII.GetString((byte[])values[s.Pointer]));
            byte[] bytes = values[s.Bytes] as byte[] ?? new byte[0];
            if (s.Kind == SqlDialect.Kind.UpdateText)
            {
                byte[] current;
                using (SqliteCommand c = Command("SELECT " + s.Column + " FROM " + s.Sql + " WHERE rowid = " + rowid, parameters))
                    current = c.ExecuteScalar() as byte[] ?? new byte[0];
                int offset = Convert.ToInt32(values[s.Offset]);
                byte[] joined = new byte[current.Length + bytes.Length];
                Array.Copy(current, joined, offset);
                Array.Copy(bytes, 0, joined, offset, bytes.Length);
                Array.Copy(current, offset, joined, offset + bytes.Length, current.Length - offset);
                bytes = joined;
            }
            using (SqliteCommand c = Command("UPDATE " + s.Sql + " SET " + s.Column + " = @standin_bytes WHERE rowid = " + rowid, parameters))
            {
                c.Parameters.Add(new SqliteParameter("@standin_bytes", bytes));
                return c.ExecuteNonQuery();
            }
        }

        private static byte[] Done(ushort status, long count, ushort command = 0)
        {
            TokenWriter w = new TokenWriter();
            w.Byte(0xFD); w.UShort(status); w.UShort(command); w.Bytes(BitConverter.GetBytes(count));
            return w.ToArray();
        }
    }
}
