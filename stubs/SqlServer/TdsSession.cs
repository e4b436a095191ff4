// Part of the SQL Server stand-in: one client connection speaking TDS 7.4 (PRELOGIN, LOGIN7,
// SQL batches, sp_executesql RPCs and transaction-manager requests), with its own SQLite connection.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class TdsSession
    {
        // Chinese_PRC_CI_AS: LCID 2052 with the ignore-case, -width and -kana flags and sort id 0,
        // so the client encodes VarChar parameters in code page 936.
        private static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        private enum Kind { Int, BigInt, Bit, Float, DateTime, Text, LongText }

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly SqliteConnection db;
        private readonly string user, password;
        private SqliteTransaction transaction;
        private long transactionId;
        private int packetSize = 4096;
        private byte packetId;

        public TdsSession(TcpClient client, string connectionString, string user, string password)
        {
            this.client = client;
            stream = client.GetStream();
            db = new SqliteConnection(connectionString);
            this.user = user;
            this.password = password;
        }

        public void Run()
        {
            using (client)
            using (db)
            {
                try
                {
                    db.Open();
                    while (true)
                    {
                        byte[] data = ReadMessage(out byte type, out byte status);
                        if (data == null)
                        {
                            return;
                        }
                        // On a connection reset only an open transaction is rolled back; SQL
                        // Server also resets the rest of the session state.
                        if ((status & 0x08) != 0)
                        {
                            // The client reuses a pooled connection: end what it left open.
                            EndTransaction(false);
                        }
                        switch (type)
                        {
                            case 0x12: Send(PreLoginResponse()); break;
                            case 0x10: if (!Login(data)) return; break;
                            case 0x01: SqlBatch(data); break;
                            case 0x03: Rpc(data); break;
                            case 0x0E: TransactionManager(data); break;
                            // An attention is only acknowledged: each request has already run to
                            // completion on this thread, so unlike SQL Server nothing is
                            // cancelled.
                            case 0x06: Send(Done(Writer(), 0xFD, 0x0020, 0, 0)); break;
                            default: return;
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private byte[] ReadMessage(out byte type, out byte status)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = status = 0;
            for (bool first = true; ; first = false)
            {
                if (!ReadFully(header))
                {
                    return null;
                }
                if (first)
                {
                    type = header[0];
                    status = header[1];
                }
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(body))
                {
                    return null;
                }
                message.Write(body);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        private bool ReadFully(byte[] buffer)
        {
            try
            {
                stream.ReadExactly(buffer);
                return true;
            }
            catch (EndOfStreamException)
            {
                return false;
            }
        }

        private void Send(byte[] payload)
        {
            int offset = 0;
            do
            {
                int n = Math.Min(packetSize - 8, payload.Length - offset);
                var packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + n >= payload.Length ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = ++packetId;
                Buffer.BlockCopy(payload, offset, packet, 8, n);
                stream.Write(packet);
                offset += n;
            }
            while (offset < payload.Length);
        }

        private static byte[] PreLoginResponse()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off), then the terminator.
            return new byte[]
            {
                0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                11, 0, 0x0C, 0x38, 0, 0, 0x02, 0x00, 0x00
            };
        }

        private bool Login(byte[] d)
        {
            string Field(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
            int passwordAt = BitConverter.ToUInt16(d, 44);
            var pw = new byte[BitConverter.ToUInt16(d, 46) * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = d[passwordAt + i] ^ 0xA5;
                pw[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            string userName = Field(40);
            BinaryWriter w = Writer();
            // Only the single user and password from the command line can log in, whereas SQL
            // Server checks the name against its own logins.
            if (!string.Equals(userName, user, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(pw) != password)
            {
                Error(w, 18456, 14, "Login failed for user '" + userName + "'.");
                Send(Done(w, 0xFD, 0x0002, 0, 0));
                return false;
            }
            int requested = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
            string database = Field(68);
            // The requested database name is only echoed back and every client uses the same
            // SQLite file, while SQL Server switches to that database or fails the login.
            EnvChange(w, 1, database.Length == 0 ? "master" : database, "master");
            w.Write((byte)0xE3);
            w.Write((ushort)8);
            w.Write((byte)7);
            w.Write((byte)5);
            w.Write(Collation);
            w.Write((byte)0);
            EnvChange(w, 4, requested.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));
            const string program = "Microsoft SQL Server";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(w, program);
            w.Write(new byte[] { 11, 0, 0x0C, 0x38 });
            Send(Done(w, 0xFD, 0, 0, 0));
            packetSize = requested;
            return true;
        }

        private void SqlBatch(byte[] d)
        {
            int headers = BitConverter.ToInt32(d, 0);
            Execute(Encoding.Unicode.GetString(d, headers, d.Length - headers), new List<SqliteParameter>(), 0xFD, 0xFD);
        }

        private void Rpc(byte[] d)
        {
            var r = new PayloadReader(d, BitConverter.ToInt32(d, 0));
            int nameLength = r.U16();
            string procedure = nameLength == 0xFFFF ? "#" + r.U16() : r.Unicode(nameLength);
            r.U16();
            var values = new List<KeyValuePair<string, object>>();
            while (r.Position < d.Length)
            {
                string name = r.Unicode(r.U8());
                r.U8();
                values.Add(new KeyValuePair<string, object>(name, r.Value()));
            }
            // Only sp_executesql, by name or by id 10, is run; any stored procedure that SQL
            // Server would execute gets error 2812 here.
            if (procedure != "#10" && !procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                BinaryWriter w = Writer();
                Error(w, 2812, 16, "Could not find stored procedure '" + procedure + "'.");
                Send(Done(w, 0xFE, 0x0002, 0, 0));
                return;
            }
            // The first value is the statement and the second the parameter declarations, which
            // are skipped. As a result, parameters take the type of their value and not the
            // declared type, as they would in SQL Server.
            var parameters = values.Skip(2).Select(v => new SqliteParameter(v.Key, v.Value ?? DBNull.Value)).ToList();
            Execute((string)values[0].Value, parameters, 0xFF, 0xFE);
        }

        private void Execute(string tsql, List<SqliteParameter> parameters, byte doneToken, byte finalToken)
        {
            BinaryWriter w = Writer();
            try
            {
                using SqliteCommand cmd = db.CreateCommand();
                // Statements run on SQLite after TSqlRewriter, so any T-SQL beyond its few
                // rewrites behaves as SQLite reads it, or fails.
                cmd.CommandText = TSqlRewriter.Rewrite(tsql);
                cmd.Transaction = transaction;
                cmd.Parameters.AddRange(parameters);
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            WriteResult(w, reader, doneToken);
                        }
                    }
                    while (reader.NextResult());
                    if (reader.RecordsAffected >= 0)
                    {
                        // Rows affected go out in one DONE after all result sets, whereas SQL
                        // Server sends one per statement.
                        Done(w, doneToken, 0x0011, 0xC3, reader.RecordsAffected);
                    }
                }
                Done(w, finalToken, 0, 0, 0);
            }
            catch (Exception e) when (e is not IOException)
            {
                w = Writer();
                // Every failure is reported as error 50000 with SQLite's message, not with SQL
                // Server's own error number and text.
                Error(w, 50000, 16, e.Message);
                Done(w, finalToken, 0x0002, 0, 0);
            }
            Send(Bytes(w));
        }

        private static void WriteResult(BinaryWriter w, SqliteDataReader reader, byte doneToken)
        {
            int n = reader.FieldCount;
            var declared = new string[n];
            var rows = new List<object[]>();
            while (reader.Read())
            {
                if (rows.Count == 0)
                {
                    FillDeclaredTypes(reader, declared);
                }
                var row = new object[n];
                reader.GetValues(row);
                rows.Add(row);
            }
            if (rows.Count == 0)
            {
                FillDeclaredTypes(reader, declared);
            }

            w.Write((byte)0x81);
            w.Write((ushort)n);
            var kinds = new Kind[n];
            for (int i = 0; i < n; i++)
            {
                // Column types come from SQLite's declared type or, for expressions, from the
                // values in this result, so a column's TDS type can change between queries. All
                // text goes out as nvarchar, unlike SQL Server, which sends each column's own
                // type.
                kinds[i] = Classify(declared[i], rows.Select(r => r[i]).Where(v => v is not DBNull).ToList());
                w.Write(0u);
                w.Write((ushort)0x0001);
                switch (kinds[i])
                {
                    case Kind.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                    case Kind.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                    case Kind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                    case Kind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                    case Kind.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                    default:
                        w.Write((byte)0xE7);
                        w.Write((ushort)(kinds[i] == Kind.Text ? 8000 : 0xFFFF));
                        w.Write(Collation);
                        break;
                }
                BVarChar(w, reader.GetName(i));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    WriteValue(w, kinds[i], row[i]);
                }
            }
            Done(w, doneToken, 0x0011, 0xC1, rows.Count);
        }

        private static void FillDeclaredTypes(SqliteDataReader reader, string[] declared)
        {
            for (int i = 0; i < declared.Length; i++)
            {
                try
                {
                    declared[i] = reader.GetDataTypeName(i).Split('(')[0].Trim().ToLowerInvariant();
                }
                catch (InvalidOperationException)
                {
                    declared[i] = string.Empty;
                }
            }
        }

        /// <summary>
        /// Declared column types give the TDS type; values of expressions give it by their own type.
        /// </summary>
        private static Kind Classify(string declared, List<object> values)
        {
            switch (declared)
            {
                case "bit": return Kind.Bit;
                case "datetime": case "smalldatetime": case "date": return Kind.DateTime;
                // numeric, decimal and money are sent as float, so clients receive double values
                // rather than decimal ones.
                case "float": case "real": case "numeric": case "decimal": case "money": return Kind.Float;
                case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext":
                    return TextKind(values);
            }
            if (values.Count > 0 && values.All(v => v is long))
            {
                return values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? Kind.Int : Kind.BigInt;
            }
            if (values.Count > 0 && values.All(v => v is long || v is double))
            {
                return Kind.Float;
            }
            return TextKind(values);
        }

        private static Kind TextKind(List<object> values)
        {
            return values.Any(v => Convert.ToString(v, CultureInfo.InvariantCulture).Length > 4000) ? Kind.LongText : Kind.Text;
        }

        private static void WriteValue(BinaryWriter w, Kind kind, object value)
        {
            bool isNull = value is DBNull;
            DateTime time = default;
            if (kind == Kind.DateTime && !isNull)
            {
                // A datetime value that does not parse is sent as NULL.
                isNull = !DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
            }
            if (isNull)
            {
                if (kind == Kind.Text) w.Write((ushort)0xFFFF);
                else if (kind == Kind.LongText) w.Write(ulong.MaxValue);
                else w.Write((byte)0);
                return;
            }
            switch (kind)
            {
                case Kind.Int: w.Write((byte)4); w.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture)); break;
                case Kind.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture)); break;
                case Kind.Bit: w.Write((byte)1); w.Write((byte)(Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0 ? 1 : 0)); break;
                case Kind.Float: w.Write((byte)8); w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture)); break;
                case Kind.DateTime:
                    w.Write((byte)8);
                    w.Write((time.Date - BaseDate).Days);
                    w.Write((uint)Math.Round(time.TimeOfDay.Ticks * 3 / 100000.0));
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    if (kind == Kind.Text)
                    {
                        w.Write((ushort)text.Length);
                        w.Write(text);
                        break;
                    }
                    w.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        w.Write(text.Length);
                        w.Write(text);
                    }
                    w.Write(0);
                    break;
            }
        }

        private void TransactionManager(byte[] d)
        {
            var r = new PayloadReader(d, BitConverter.ToInt32(d, 0));
            int request = r.U16();
            BinaryWriter w = Writer();
            byte change = 0;
            if (request == 5)
            {
                // The isolation level in the request is ignored, and a begin inside an open
                // transaction starts nothing new.
                if (transaction == null)
                {
                    transaction = db.BeginTransaction();
                    transactionId++;
                }
                change = 8;
            }
            else if (request == 7 || request == 8)
            {
                EndTransaction(request == 7);
                change = (byte)(request == 7 ? 9 : 10);
            }
            // Any other request type is answered with a plain DONE and has no effect.
            if (change != 0)
            {
                // Begin gives the new transaction descriptor; commit and rollback give the old one.
                w.Write((byte)0xE3);
                w.Write((ushort)11);
                w.Write(change);
                if (change == 8)
                {
                    w.Write((byte)8);
                    w.Write(transactionId);
                    w.Write((byte)0);
                }
                else
                {
                    w.Write((byte)0);
                    w.Write((byte)8);
                    w.Write(transactionId);
                }
            }
            Send(Done(w, 0xFD, 0, 0, 0));
        }

        private void EndTransaction(bool commit)
        {
            if (transaction == null)
            {
                return;
            }
            if (commit)
            {
                transaction.Commit();
            }
            else
            {
                transaction.Rollback();
            }
            transaction.Dispose();
            transaction = null;
        }

        private static BinaryWriter Writer() => new BinaryWriter(new MemoryStream());

        private static byte[] Bytes(BinaryWriter w) => ((MemoryStream)w.BaseStream).ToArray();

        private static byte[] Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
            return Bytes(w);
        }

        private static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + (newValue.Length + oldValue.Length) * 2));
            w.Write(type);
            BVarChar(w, newValue);
            BVarChar(w, oldValue);
        }

        private static void Error(BinaryWriter w, int number, byte severity, string message)
        {
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + 1 + 4));
            w.Write(number);
            w.Write((byte)1);
            w.Write(severity);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(w, string.Empty);
            BVarChar(w, string.Empty);
            w.Write(1);
        }

        private static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>
        /// Reads the little-endian fields and typed parameter values of a request payload.
        /// </summary>
        private sealed class PayloadReader
        {
            private readonly byte[] data;

            public PayloadReader(byte[] data, int position)
            {
                this.data = data;
                Position = position;
            }

            public int Position { get; private set; }

            public byte[] Bytes(int n)
            {
                byte[] b = data.AsSpan(Position, n).ToArray();
                Position += n;
                return b;
            }

            public int U8() => Bytes(1)[0];
            public int U16() => BitConverter.ToUInt16(Bytes(2));
            public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

            /// <summary>
            /// One parameter's TYPE_INFO and value, as SQLite takes it: integers as long, bit as
            /// 0 or 1, DateTime as 'yyyy-MM-dd HH:mm:ss', text decoded by its collation.
            /// </summary>
            public object Value()
            {
                int type = U8();
                switch (type)
                {
                    case 0x26:
                    case 0x68:
                    case 0x6D:
                    case 0x6F:
                        U8();
                        int n = U8();
                        if (n == 0) return null;
                        byte[] b = Bytes(n);
                        if (type == 0x68) return b[0] != 0 ? 1L : 0L;
                        if (type == 0x6D) return n == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                        if (type == 0x6F)
                        {
                            DateTime t = n == 4
                                ? BaseDate.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                : BaseDate.AddDays(BitConverter.ToInt32(b)).AddTicks(BitConverter.ToUInt32(b, 4) * 100000L / 3);
                            return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        }
                        return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b);
                    case 0xA7:
                    case 0xAF:
                    case 0xE7:
                    case 0xEF:
                        int max = U16();
                        byte[] collation = Bytes(5);
                        byte[] raw = max == 0xFFFF ? Plp() : VarBytes();
                        if (raw == null) return null;
                        return type >= 0xE7 ? Encoding.Unicode.GetString(raw) : CodePage(collation).GetString(raw);
                    default:
                        throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
                }
            }

            private byte[] VarBytes()
            {
                int n = U16();
                return n == 0xFFFF ? null : Bytes(n);
            }

            private byte[] Plp()
            {
                if (BitConverter.ToUInt64(Bytes(8)) == ulong.MaxValue) return null;
                var chunks = new MemoryStream();
                for (int n; (n = BitConverter.ToInt32(Bytes(4))) != 0;)
                {
                    chunks.Write(Bytes(n));
                }
                return chunks.ToArray();
            }

            private static Encoding CodePage(byte[] collation)
            {
                int lcid = collation[0] | (collation[1] << 8) | ((collation[2] & 0x0F) << 16);
                try
                {
                    return Encoding.GetEncoding(CultureInfo.GetCultureInfo(lcid).TextInfo.ANSICodePage);
                }
                catch (Exception e) when (e is CultureNotFoundException || e is NotSupportedException || e is ArgumentException)
                {
                    return Encoding.Latin1;
                }
            }
        }
    }
}
