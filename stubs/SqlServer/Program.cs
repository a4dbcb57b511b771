// Stand-in for Microsoft SQL Server, which can't be had on these machines: a small server that speaks TDS
// (the protocol of System.Data.SqlClient) on 127.0.0.1:1433 and hands every statement to MariaDB through
// MySqlConnector, one MariaDB connection per client connection. Only what src/ and the SqlHelper stand-in
// use: PRELOGIN without encryption, LOGIN7, SQL batches, RPC (sp_executesql and procedures by name with
// output parameters), transaction requests and errors. The T-SQL changes are in TSql.cs.
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

static class Program
{
    static void Main()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>A TDS type as sent in TYPE_INFO: the type byte and its length (size, or 0xFFFF for MAX).</summary>
record struct TdsType(byte Type, int Length);

class Param
{
    public string Name;
    public bool Output;
    public TdsType Type;
    public object Value;
}

class Session
{
    /// <summary>
    /// The packet size is fixed at 4096, and the login reply reports it whatever size the client
    /// asked for, whereas SQL Server can agree to the client's requested size.
    /// </summary>
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly TdsType NVarCharMax = new TdsType(0xE7, 0xFFFF);

    readonly TcpClient client;
    readonly Stream stream;
    MySqlConnection db;
    long transactionId;

    public Session(TcpClient client)
    {
        this.client = client;
        stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            byte[] message;
            byte type;
            while ((message = ReadMessage(out type)) != null)
            {
                MemoryStream reply = new MemoryStream();
                BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                switch (type)
                {
                    case 0x12: PreLogin(w); break;
                    case 0x10: Login(w, message); break;
                    case 0x01: Batch(w, message); break;
                    case 0x03: Rpc(w, message); break;
                    case 0x0E: Transaction(w, message); break;
                    case 0x06: Done(w, 0xFD, 0x20, 0); break;
                    default: throw new NotSupportedException("TDS message type " + type);
                }
                Send(reply.ToArray());
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
        }
        finally
        {
            db?.Dispose();
            client.Dispose();
        }
    }

    byte[] ReadMessage(out byte type)
    {
        MemoryStream message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (stream.ReadAtLeast(header, 8, false) < 8)
                return null;
            type = header[0];
            byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        } while ((header[1] & 0x01) == 0);
        return message.ToArray();
    }

    void Send(byte[] data)
    {
        int offset = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + n == data.Length;
            int length = n + 8;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, id++, 0 });
            stream.Write(data, offset, n);
            offset += n;
        } while (offset < data.Length);
        stream.Flush();
    }

    static void PreLogin(BinaryWriter w)
    {
        // VERSION, ENCRYPTION = not supported, INSTOPT, THREADID, MARS = off
        w.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
            16, 0, 0, 0, 0, 0, 2, 0, 0 });
    }

    /// <summary>
    /// Neither the login name nor the password is read, so every login succeeds, unlike SQL Server,
    /// which rejects wrong credentials. The session instead opens MariaDB with MARIADB_CONNSTRING
    /// or a local default, and an empty database name falls back to ERP.
    /// </summary>
    void Login(BinaryWriter w, byte[] login)
    {
        string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
        MySqlConnectionStringBuilder cs = new MySqlConnectionStringBuilder(
            Environment.GetEnvironmentVariable("MARIADB_CONNSTRING") ?? "Server=127.0.0.1;Port=3307;User ID=root");
        cs.Database = database.Length > 0 ? database : "ERP";
        db = new MySqlConnection(cs.ConnectionString);
        db.Open();
        new MySqlCommand("SET sql_mode = CONCAT(@@sql_mode, ',MSSQL')", db).ExecuteNonQuery();

        Token(w, 0xE3, t => { t.Write((byte)1); BVarChar(t, cs.Database); BVarChar(t, ""); });
        Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
        Token(w, 0xAD, t =>
        {
            t.Write((byte)1);
            t.Write(new byte[] { 0x74, 0, 0, 4 });
            BVarChar(t, "SQL Server stand-in");
            t.Write(new byte[] { 16, 0, 0, 0 });
        });
        Token(w, 0xE3, t => { t.Write((byte)4); BVarChar(t, PacketSize.ToString()); BVarChar(t, PacketSize.ToString()); });
        Done(w, 0xFD, 0, 0);
    }

    void Batch(BinaryWriter w, byte[] message)
    {
        int offset = BitConverter.ToInt32(message, 0);
        string sql = Encoding.Unicode.GetString(message, offset, message.Length - offset);
        Execute(w, new MySqlCommand(TSql.Translate(sql), db), new List<Param>(), false);
    }

    void Rpc(BinaryWriter w, byte[] message)
    {
        int pos = BitConverter.ToInt32(message, 0);
        int nameLength = BitConverter.ToUInt16(message, pos);
        pos += 2;
        string procedure = null;
        if (nameLength == 0xFFFF)
        {
            int procId = BitConverter.ToUInt16(message, pos);
            pos += 2;
            // Only procedure id 10 is served, which is handled below as sp_executesql. SQL Server
            // also accepts its other numbered procedures; here they throw, and Run then closes the
            // connection.
            if (procId != 10)
                throw new NotSupportedException("RPC procedure id " + procId);
        }
        else
        {
            procedure = Encoding.Unicode.GetString(message, pos, nameLength * 2);
            pos += nameLength * 2;
        }
        pos += 2; // option flags
        List<Param> parameters = new List<Param>();
        while (pos < message.Length)
            parameters.Add(ReadParam(message, ref pos));

        MySqlCommand command;
        if (procedure == null)
        {
            // sp_executesql: @stmt, then @params (the declarations) when there are user parameters
            command = new MySqlCommand(TSql.Translate((string)parameters[0].Value), db);
            parameters.RemoveRange(0, Math.Min(2, parameters.Count));
        }
        else
            command = new MySqlCommand(TSql.ProcedureName(procedure), db) { CommandType = CommandType.StoredProcedure };
        foreach (Param p in parameters)
        {
            command.Parameters.Add(new MySqlParameter(p.Name, p.Value ?? DBNull.Value)
            {
                Direction = p.Output ? ParameterDirection.InputOutput : ParameterDirection.Input
            });
        }
        Execute(w, command, parameters, true);
    }

    void Transaction(BinaryWriter w, byte[] message)
    {
        int request = BitConverter.ToUInt16(message, BitConverter.ToInt32(message, 0));
        string[] statements = { "START TRANSACTION", null, "COMMIT", "ROLLBACK" };
        // Only these three request codes are served, and any other throws and ends the session,
        // while SQL Server serves the others too. The transaction id sent back is a per-session
        // counter, not anything MariaDB reports.
        if (request < 5 || request > 8 || request == 6)
            throw new NotSupportedException("transaction request " + request);
        new MySqlCommand(statements[request - 5], db).ExecuteNonQuery();
        Token(w, 0xE3, t =>
        {
            if (request == 5)
            {
                t.Write((byte)8);
                t.Write((byte)8);
                t.Write(++transactionId);
                t.Write((byte)0);
            }
            else
            {
                t.Write((byte)(request == 7 ? 9 : 10));
                t.Write((byte)0);
                t.Write((byte)8);
                t.Write(transactionId);
            }
        });
        Done(w, 0xFD, 0, 0);
    }

    /// <summary>
    /// Runs the command and writes its result sets; an RPC ends with RETURNSTATUS, one RETURNVALUE per
    /// output parameter and DONEPROC. What MariaDB rejects goes back as an ERROR token.
    /// </summary>
    void Execute(BinaryWriter w, MySqlCommand command, List<Param> parameters, bool rpc)
    {
        long position = w.BaseStream.Position;
        long affected;
        try
        {
            using (command)
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0)
                        continue;
                    TdsType[] types = new TdsType[reader.FieldCount];
                    w.Write((byte)0x81);
                    w.Write((ushort)types.Length);
                    for (int i = 0; i < types.Length; i++)
                    {
                        types[i] = ColumnType(reader.GetFieldType(i));
                        w.Write(0);
                        w.Write((ushort)1);
                        WriteType(w, types[i]);
                        BVarChar(w, reader.GetName(i));
                    }
                    long rows = 0;
                    for (; reader.Read(); rows++)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < types.Length; i++)
                            WriteValue(w, types[i], reader.GetValue(i));
                    }
                    Done(w, rpc ? (byte)0xFF : (byte)0xFD, 0x11, rows);
                } while (reader.NextResult());
                reader.Close();
                affected = Math.Max(0, reader.RecordsAffected);
            }
        }
        catch (Exception e) when (e is MySqlException || e is NotSupportedException || e is InvalidOperationException)
        {
            w.BaseStream.SetLength(position);
            // The error number is MariaDB's own, or 50000 for other exceptions, and the remaining
            // fields are fixed values. As a result, client code that checks SqlException.Number
            // sees MariaDB's codes rather than SQL Server's.
            Token(w, 0xAA, t =>
            {
                t.Write(e is MySqlException m ? m.Number : 50000);
                t.Write((byte)1);
                t.Write((byte)16);
                t.Write((ushort)e.Message.Length);
                t.Write(e.Message.ToCharArray());
                BVarChar(t, "");
                BVarChar(t, "");
                t.Write(1);
            });
            Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0);
            return;
        }
        if (rpc)
        {
            w.Write((byte)0x79);
            w.Write(0);
            for (int i = 0; i < parameters.Count; i++)
            {
                if (!parameters[i].Output)
                    continue;
                w.Write((byte)0xAC);
                w.Write((ushort)i);
                BVarChar(w, parameters[i].Name);
                w.Write((byte)1);
                w.Write(0);
                w.Write((ushort)1);
                WriteType(w, parameters[i].Type);
                WriteValue(w, parameters[i].Type, command.Parameters[i].Value);
            }
        }
        Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0x10, affected);
    }

    static Param ReadParam(byte[] m, ref int pos)
    {
        Param p = new Param();
        p.Name = Encoding.Unicode.GetString(m, pos + 1, m[pos] * 2);
        pos += 1 + m[pos] * 2;
        p.Output = (m[pos++] & 0x01) != 0;
        byte type = m[pos++];
        // A parameter of a type that LengthSize does not list throws here, outside Execute's error
        // handling, so the connection is dropped rather than answered with an error. SQL Server
        // accepts such types, for example decimal or uniqueidentifier.
        int lengthSize = LengthSize(type);
        int length = ReadLength(m, pos, lengthSize);
        pos += lengthSize + (lengthSize == 1 ? 0 : 5); // collation after a string's length
        p.Type = new TdsType(type, length);
        Encoding text = TextEncoding(type);
        if (lengthSize == 2 && length == 0xFFFF)
        {
            // PLP: total length, then chunks until a zero-length one
            bool isNull = BitConverter.ToUInt64(m, pos) == ulong.MaxValue;
            pos += 8;
            MemoryStream value = new MemoryStream();
            for (int chunk; !isNull && (chunk = BitConverter.ToInt32(m, pos)) > 0; pos += chunk)
                value.Write(m, pos += 4, chunk);
            pos += isNull ? 0 : 4;
            p.Value = isNull ? null : text.GetString(value.ToArray());
            return p;
        }
        int size = ReadLength(m, pos, lengthSize);
        pos += lengthSize;
        if ((lengthSize == 1 && size == 0) || (lengthSize == 2 && size == 0xFFFF) || size == -1)
            return p;
        switch (type)
        {
            case 0x26: p.Value = size == 1 ? m[pos] : size == 2 ? BitConverter.ToInt16(m, pos) : size == 4 ? BitConverter.ToInt32(m, pos) : BitConverter.ToInt64(m, pos); break;
            case 0x68: p.Value = m[pos] != 0; break;
            case 0x6D: p.Value = size == 4 ? BitConverter.ToSingle(m, pos) : BitConverter.ToDouble(m, pos); break;
            case 0x6F: p.Value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, pos)).AddMilliseconds(BitConverter.ToUInt32(m, pos + 4) * 10 / 3.0); break;
            default: p.Value = text.GetString(m, pos, size); break;
        }
        pos += size;
        return p;
    }

    static int ReadLength(byte[] m, int pos, int lengthSize)
    {
        return lengthSize == 1 ? m[pos] : lengthSize == 2 ? BitConverter.ToUInt16(m, pos) : BitConverter.ToInt32(m, pos);
    }

    /// <summary>How many bytes a type's length takes: 1 for numbers and dates, 4 for NTEXT/TEXT, 2 for the rest.</summary>
    static int LengthSize(byte type)
    {
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: return 1;
            case 0x63: case 0x23: return 4;
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: return 2;
            default: throw new NotSupportedException("TDS type " + type);
        }
    }

    /// <summary>VARCHAR, CHAR and TEXT are single bytes; the N types UCS-2.</summary>
    static Encoding TextEncoding(byte type)
    {
        return type == 0xA7 || type == 0xAF || type == 0x23 ? Encoding.Latin1 : Encoding.Unicode;
    }

    static TdsType ColumnType(Type type)
    {
        switch (Type.GetTypeCode(type))
        {
            case TypeCode.Boolean: return new TdsType(0x68, 1);
            case TypeCode.Byte: return new TdsType(0x26, 1);
            case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: return new TdsType(0x26, 2);
            case TypeCode.Int32: return new TdsType(0x26, 4);
            case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: return new TdsType(0x26, 8);
            // Decimal columns go out as 8-byte floats, so the client reads a double where SQL
            // Server would send a decimal with its exact value.
            case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: return new TdsType(0x6D, 8);
            case TypeCode.DateTime: return new TdsType(0x6F, 8);
            default: return NVarCharMax;
        }
    }

    static void WriteType(BinaryWriter w, TdsType t)
    {
        w.Write(t.Type);
        int lengthSize = LengthSize(t.Type);
        if (lengthSize == 1)
            w.Write((byte)t.Length);
        else
        {
            if (lengthSize == 2) w.Write((ushort)t.Length);
            else w.Write(t.Length);
            w.Write(Collation);
        }
    }

    static void WriteValue(BinaryWriter w, TdsType t, object value)
    {
        bool isNull = value == null || value == DBNull.Value;
        switch (t.Type)
        {
            case 0x26:
                w.Write((byte)(isNull ? 0 : t.Length));
                if (isNull) break;
                if (t.Length == 1) w.Write(Convert.ToByte(value));
                else if (t.Length == 2) w.Write(Convert.ToInt16(value));
                else if (t.Length == 4) w.Write(Convert.ToInt32(value));
                else w.Write(Convert.ToInt64(value));
                break;
            case 0x68:
                w.Write((byte)(isNull ? 0 : 1));
                if (!isNull) w.Write(Convert.ToBoolean(value));
                break;
            case 0x6D:
                w.Write((byte)(isNull ? 0 : t.Length));
                if (isNull) break;
                if (t.Length == 4) w.Write(Convert.ToSingle(value));
                else w.Write(Convert.ToDouble(value));
                break;
            case 0x6F:
                w.Write((byte)(isNull ? 0 : 8));
                if (isNull) break;
                DateTime d = Convert.ToDateTime(value);
                w.Write((d.Date - new DateTime(1900, 1, 1)).Days);
                w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                break;
            default:
                Encoding text = TextEncoding(t.Type);
                byte[] bytes = isNull ? null : text.GetBytes(Convert.ToString(value));
                if (t.Type == 0x63 || t.Type == 0x23)
                {
                    w.Write(isNull ? -1 : bytes.Length);
                }
                else if (t.Length == 0xFFFF)
                {
                    w.Write(isNull ? ulong.MaxValue : (ulong)bytes.Length);
                    if (isNull) break;
                    if (bytes.Length > 0) w.Write(bytes.Length);
                    w.Write(bytes);
                    w.Write(0);
                    break;
                }
                else
                    w.Write((ushort)(isNull ? 0xFFFF : bytes.Length));
                if (!isNull) w.Write(bytes);
                break;
        }
    }

    static void Done(BinaryWriter w, byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
    {
        MemoryStream data = new MemoryStream();
        body(new BinaryWriter(data, Encoding.Unicode));
        w.Write(token);
        w.Write((ushort)data.Length);
        w.Write(data.ToArray());
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(s.ToCharArray());
    }
}
