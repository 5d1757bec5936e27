// Stand-in for Microsoft SQL Server, not a part of Taxi-Mail: a TDS 7.4 server on 127.0.0.1:1433 that answers
// Mono's SqlClient and runs each statement for real on a SQLite file through Microsoft.Data.Sqlite. It takes any
// login and knows only what Taxi-Mail sends: SQL batches and sp_executesql calls, no TLS, transactions or MARS.
namespace Taxi_Mail.Stubs
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using Microsoft.Data.Sqlite;

    public class SqlServer
    {
        private static readonly byte[] Collation = new byte[] { 9, 4, 0xD0, 0, 0x34 };
        private Stream stream;
        private SqliteConnection database;
        private MemoryStream reply;
        private BinaryWriter writer;

        public SqlServer(Stream stream, string connectionString)
        {
            this.stream = stream;
            this.database = new SqliteConnection(connectionString);
        }

        public static void Main(string[] args)
        {
            string schema = args.Length > 0 ? args[0] : "src/OK/Taxi_Mail-master/Taxi-Mail/Taxi.sql";
            string file = args.Length > 1 ? args[1] : "Taxi.db";
            string connectionString = "Data Source=" + file;
            if (!File.Exists(file))
            {
                using (SqliteConnection connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    SqliteCommand command = connection.CreateCommand();
                    // SQLite has no IDENTITY, so only this exact column phrase is rewritten to an
                    // SQLite autoincrement key. Any other T-SQL in the schema script goes to
                    // SQLite unchanged.
                    command.CommandText = File.ReadAllText(schema).Replace("int IDENTITY(1,1) PRIMARY KEY", "INTEGER PRIMARY KEY AUTOINCREMENT");
                    command.ExecuteNonQuery();
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:1433, data in " + file);
            while (true)
            {
                SqlServer session = new SqlServer(listener.AcceptTcpClient().GetStream(), connectionString);
                new Thread(session.Run).Start();
            }
        }

        private void Run()
        {
            try
            {
                this.database.Open();
                byte[] header = new byte[8];
                while (this.stream.ReadAtLeast(header, 8, false) == 8)
                {
                    MemoryStream message = new MemoryStream();
                    do
                    {
                        byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                        this.stream.ReadExactly(body);
                        message.Write(body);
                    }
                    while ((header[1] & 1) == 0 && this.stream.ReadAtLeast(header, 8) == 8);
                    this.writer = new BinaryWriter(this.reply = new MemoryStream());
                    this.Answer(header[0], message.ToArray());
                    this.Send();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            this.database.Dispose();
            this.stream.Dispose();
        }

        private void Answer(int type, byte[] message)
        {
            if (type == 0x12)
            {
                this.writer.Write(new byte[] { 0, 0, 0x1A, 0, 6, 1, 0, 0x20, 0, 1, 2, 0, 0x21, 0, 1, 3, 0, 0x22, 0, 0, 4, 0, 0x22, 0, 1, 0xFF, 0x0F, 0, 7, 0xD0, 0, 0, 2, 0, 0 });
            }
            else if (type == 0x10)
            {
                this.writer.Write(new byte[] { 0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0, 0xAD, 30, 0, 1, 0x74, 0, 0, 4 });
                this.Name("SQL Server");
                this.writer.Write(new byte[] { 0x0F, 0, 7, 0xD0 });
                this.Done(0, 0, 0);
            }
            else if (type == 0x06)
            {
                this.Done(0x20, 0, 0);
            }
            else
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(message));
                reader.ReadBytes(reader.ReadInt32() - 4);
                SqliteCommand command = this.database.CreateCommand();
                if (type == 0x01)
                {
                    this.Execute(command, Encoding.Unicode.GetString(reader.ReadBytes(message.Length)));
                    return;
                }
                reader.ReadBytes(8);
                string sql = (string) Value(reader);
                reader.ReadBytes(2);
                string declarations = (string) Value(reader);
                string missing = null;
                while (reader.BaseStream.Position < message.Length)
                {
                    string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                    missing = (reader.ReadByte() & 2) != 0 && missing == null ? name : missing;
                    command.Parameters.AddWithValue(name, Value(reader) ?? DBNull.Value);
                }
                if (missing != null)
                {
                    this.Error(8178, "The parameterized query '" + declarations + "' expects the parameter '" + missing + "', which was not supplied.");
                    return;
                }
                this.Execute(command, sql);
            }
        }

        private static object Value(BinaryReader reader)
        {
            int type = reader.ReadByte();
            if (type == 0x26)
            {
                reader.ReadByte();
                return reader.ReadByte() == 0 ? null : (object) reader.ReadInt32();
            }
            bool text = type == 0xE7 || type == 0x63;
            bool large = type == 0x63 || type == 0x22;
            long max = large ? reader.ReadUInt32() : reader.ReadUInt16();
            reader.ReadBytes(text ? 5 : 0);
            byte[] bytes = null;
            if (max == 0xFFFF && !large)
            {
                if (reader.ReadUInt64() != ulong.MaxValue)
                {
                    MemoryStream data = new MemoryStream();
                    for (int chunk = reader.ReadInt32(); chunk > 0; chunk = reader.ReadInt32())
                    {
                        data.Write(reader.ReadBytes(chunk));
                    }
                    bytes = data.ToArray();
                }
            }
            else
            {
                long length = large ? reader.ReadUInt32() : reader.ReadUInt16();
                bytes = length == (large ? 0xFFFFFFFF : 0xFFFF) ? null : reader.ReadBytes((int) length);
            }
            return text && bytes != null ? Encoding.Unicode.GetString(bytes) : bytes;
        }

        private void Execute(SqliteCommand command, string sql)
        {
            // SCOPE_IDENTITY() is swapped as text for last_insert_rowid(). SQLite's function gives
            // the last row inserted on this connection, while SQL Server's gives the last identity
            // inserted in the current scope.
            command.CommandText = sql.Replace("SCOPE_IDENTITY()", "last_insert_rowid()");
            try
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            this.Rows(reader);
                        }
                    }
                    while (reader.NextResult());
                    this.Done(reader.RecordsAffected < 0 ? 0 : 0x10, 0, Math.Max(reader.RecordsAffected, 0));
                }
            }
            catch (Exception e) when (e is SqliteException || e is InvalidOperationException)
            {
                this.reply.SetLength(0);
                // Every SQLite or invalid-operation failure is reported as error 50000 carrying
                // SQLite's own message. SQL Server would return its own error number and text. Any
                // rows already written to the reply are dropped.
                this.Error(50000, e.Message);
            }
        }

        private void Rows(SqliteDataReader reader)
        {
            char[] kinds = new char[reader.FieldCount];
            this.writer.Write((byte) 0x81);
            this.writer.Write((short) kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                string declared = reader.GetDataTypeName(i).ToLowerInvariant();
                // Each column is sent as one of three kinds chosen from SQLite's declared type
                // name. So types SQL Server sends natively, such as datetime or decimal, arrive as
                // Unicode text.
                kinds[i] = declared.Contains("int") ? 'i' : (declared == "image" || declared == "blob" || declared.Contains("binary") ? 'b' : 't');
                this.writer.Write(0);
                this.writer.Write((short) 1);
                this.writer.Write(kinds[i] == 'i' ? new byte[] { 0x26, 4 } : new byte[] { (byte) (kinds[i] == 'b' ? 0xA5 : 0xE7), 0xFF, 0xFF });
                this.writer.Write(kinds[i] == 't' ? Collation : new byte[0]);
                this.Name(reader.GetName(i));
            }
            int count = 0;
            for (; reader.Read(); count++)
            {
                this.writer.Write((byte) 0xD1);
                for (int i = 0; i < kinds.Length; i++)
                {
                    if (reader.IsDBNull(i))
                    {
                        this.writer.Write(kinds[i] == 'i' ? new byte[1] : BitConverter.GetBytes(ulong.MaxValue));
                    }
                    else if (kinds[i] == 'i')
                    {
                        this.writer.Write((byte) 4);
                        this.writer.Write(reader.GetInt32(i));
                    }
                    else
                    {
                        byte[] bytes = kinds[i] == 't' ? Encoding.Unicode.GetBytes(reader.GetString(i)) : (byte[]) reader.GetValue(i);
                        this.writer.Write((long) bytes.Length);
                        this.writer.Write(bytes.Length);
                        this.writer.Write(bytes);
                        this.writer.Write(bytes.Length == 0 ? new byte[0] : new byte[4]);
                    }
                }
            }
            this.Done(0x11, 0xC1, count);
        }

        private void Error(int number, string message)
        {
            this.writer.Write((byte) 0xAA);
            this.writer.Write((short) (22 + (message.Length * 2)));
            this.writer.Write(number);
            this.writer.Write(new byte[] { 1, 16 });
            this.writer.Write((short) message.Length);
            this.writer.Write(Encoding.Unicode.GetBytes(message));
            this.Name("Taxi");
            this.writer.Write((byte) 0);
            this.writer.Write(1);
            this.Done(2, 0, 0);
        }

        private void Name(string name)
        {
            this.writer.Write((byte) name.Length);
            this.writer.Write(Encoding.Unicode.GetBytes(name));
        }

        private void Done(int status, int command, long count)
        {
            this.writer.Write((byte) 0xFD);
            this.writer.Write((short) status);
            this.writer.Write((short) command);
            this.writer.Write(count);
        }

        private void Send()
        {
            byte[] data = this.reply.ToArray();
            int offset = 0;
            do
            {
                int length = Math.Min(data.Length - offset, 32000);
                byte last = (byte) (offset + length == data.Length ? 1 : 0);
                this.stream.Write(new byte[] { 4, last, (byte) ((length + 8) >> 8), (byte) (length + 8), 0, 0, 1, 0 });
                this.stream.Write(data, offset, length);
                offset += length;
            }
            while (offset < data.Length);
        }
    }
}
