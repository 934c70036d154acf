// Stand-in for SQL Server, for running and testing the program where SQL Server can't be had.
// It listens on localhost:1433, speaks the part of TDS 7.4 that System.Data.SqlClient uses
// (PRELOGIN without encryption, LOGIN7 with a SQL or Windows login, SQL batches, sp_executesql and
// stored procedure RPCs) and hands every statement on to MariaDB in sql_mode='MSSQL', where a
// SQL Server schema is a MariaDB database.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");

while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
}

class Session
{
    const string MariaDbConnection = "Server=localhost;User ID=standin;Password=standin;Database=dbo;AllowUserVariables=true;GuidFormat=None";
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);

    readonly TcpClient _client;
    readonly NetworkStream _stream;
    MySqlConnection? _db;
    int _packetSize = 4096;
    byte[] _data = Array.Empty<byte>();
    int _pos;

    public Session(TcpClient client)
    {
        _client = client;
        _stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            byte type;
            while ((type = ReadMessage()) != 0)
            {
                MemoryStream response = new MemoryStream();
                BinaryWriter w = new BinaryWriter(response, Encoding.Unicode);
                switch (type)
                {
                    case 0x12: Send(0x04, PreloginReply()); continue;
                    case 0x10: Login(w); break;
                    case 0x01: Batch(w); break;
                    case 0x03: Rpc(w); break;
                    case 0x06: Done(w, 0xFD, 0x20, 0); break;
                    default: Error(w, 0, "Message type " + type + " is not supported by the stand-in."); Done(w, 0xFD, 0x02, 0); break;
                }
                Send(0x04, response.ToArray());
            }
        }
        catch (Exception)
        {
            // The client went away, or sent what the stand-in can't read: the session ends.
        }
        finally
        {
            _db?.Dispose();
            _client.Dispose();
        }
    }

    #region Packets

    /// <summary>Reads one whole message into _data; returns its type, or 0 at the end of the stream.</summary>
    byte ReadMessage()
    {
        MemoryStream message = new MemoryStream();
        byte[] header = new byte[8];
        byte type;
        do
        {
            if (_stream.ReadAtLeast(header, 8, false) < 8) return 0;
            type = header[0];
            byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
            _stream.ReadExactly(body);
            message.Write(body);
        }
        while ((header[1] & 0x01) == 0);
        _data = message.ToArray();
        _pos = 0;
        return type;
    }

    void Send(byte type, byte[] payload)
    {
        int chunk = _packetSize - 8, offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(chunk, payload.Length - offset);
            bool last = offset + length >= payload.Length;
            _stream.Write(new byte[] { type, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 });
            _stream.Write(payload, offset, length);
            offset += length;
        }
        while (offset < payload.Length);
    }

    static byte[] PreloginReply()
    {
        // VERSION, ENCRYPTION (2: not supported, so nothing is encrypted), INSTOPT, MARS.
        return new byte[]
        {
            0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
            13, 0, 0x07, 0xD0, 0, 0, 2, 0, 0
        };
    }

    #endregion Packets

    #region Requests

    void Login(BinaryWriter w)
    {
        _packetSize = BitConverter.ToInt32(_data, 8);
        string database = Encoding.Unicode.GetString(_data, BitConverter.ToUInt16(_data, 68), 2 * BitConverter.ToUInt16(_data, 70));
        try
        {
            _db = new MySqlConnection(MariaDbConnection);
            _db.Open();
            new MySqlCommand("SET SESSION sql_mode='MSSQL'", _db).ExecuteNonQuery();
        }
        catch (MySqlException ex)
        {
            Error(w, 18456, "Login failed: " + ex.Message, 14);
            Done(w, 0xFD, 0x02, 0);
            return;
        }
        Token(w, 0xE3, t => { t.Write((byte)1); BVarChar(t, database); BVarChar(t, "master"); });
        Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
        Token(w, 0xE3, t => { t.Write((byte)4); BVarChar(t, _packetSize.ToString()); BVarChar(t, "4096"); });
        Token(w, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); BVarChar(t, "SQL Server stand-in"); t.Write(new byte[] { 13, 0, 0, 0 }); });
        Done(w, 0xFD, 0, 0);
    }

    void Batch(BinaryWriter w)
    {
        int headers = BitConverter.ToInt32(_data, 0);
        Execute(w, Encoding.Unicode.GetString(_data, headers, _data.Length - headers), new List<KeyValuePair<string, object>>(), false);
    }

    void Rpc(BinaryWriter w)
    {
        _pos = BitConverter.ToInt32(_data, 0);
        int nameLength = U16();
        int procId = nameLength == 0xFFFF ? U16() : 0;
        string procName = procId == 0 ? Encoding.Unicode.GetString(Bytes(2 * nameLength)) : "";
        _pos += 2;
        List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
        try
        {
            while (_pos < _data.Length)
            {
                string name = Encoding.Unicode.GetString(Bytes(2 * _data[_pos++]));
                _pos++;
                parameters.Add(new KeyValuePair<string, object>(name, ReadValue()));
            }
            if (procId == 10)
            {
                Execute(w, (string)parameters[0].Value, parameters.Skip(2).ToList(), true);
            }
            else if (procId == 0)
            {
                Execute(w, "CALL " + procName + "(" + string.Join(", ", ProcedureArguments(procName, parameters)) + ")", parameters, true);
            }
            else
            {
                throw new NotSupportedException("Procedure id " + procId + " is not supported by the stand-in.");
            }
        }
        catch (Exception ex)
        {
            Error(w, (ex as MySqlException)?.Number ?? 0, ex.Message);
        }
        w.Write((byte)0x79);
        w.Write(0);
        Done(w, 0xFE, 0, 0);
    }

    /// <summary>The procedure's arguments in MariaDB's order, each the parameter sent under its name.</summary>
    List<string> ProcedureArguments(string procName, List<KeyValuePair<string, object>> parameters)
    {
        string[] parts = procName.Replace("[", "").Replace("]", "").Split('.');
        MySqlCommand cmd = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = @schema AND SPECIFIC_NAME = @name ORDER BY ORDINAL_POSITION", _db);
        cmd.Parameters.AddWithValue("@schema", parts.Length > 1 ? parts[0] : "dbo");
        cmd.Parameters.AddWithValue("@name", parts[^1]);
        List<string> arguments = new List<string>();
        using (MySqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                string name = "@" + reader.GetString(0);
                arguments.Add(parameters.Any(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)) ? name : "NULL");
            }
        }
        return arguments;
    }

    #endregion Requests

    #region Parameter values

    ushort U16() { _pos += 2; return BitConverter.ToUInt16(_data, _pos - 2); }

    byte[] Bytes(int count) { _pos += count; return _data[(_pos - count).._pos]; }

    static long LittleEndian(byte[] bytes, int start, int count)
    {
        long value = 0;
        for (int i = count - 1; i >= 0; i--) value = value << 8 | bytes[start + i];
        return value;
    }

    object ReadValue()
    {
        byte type = _data[_pos++];
        switch (type)
        {
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
            {
                int maxLength = U16();
                if (type != 0xA5 && type != 0xAD) _pos += 5;
                byte[]? raw;
                if (maxLength != 0xFFFF)
                {
                    int length = U16();
                    raw = length == 0xFFFF ? null : Bytes(length);
                }
                else if (BitConverter.ToUInt64(Bytes(8)) == ulong.MaxValue)
                {
                    raw = null;
                }
                else
                {
                    MemoryStream plp = new MemoryStream();
                    for (int chunk; (chunk = BitConverter.ToInt32(Bytes(4))) > 0;) plp.Write(Bytes(chunk));
                    raw = plp.ToArray();
                }
                if (raw == null) return DBNull.Value;
                if (type == 0xE7 || type == 0xEF) return Encoding.Unicode.GetString(raw);
                return type == 0xA7 || type == 0xAF ? Encoding.Latin1.GetString(raw) : raw;
            }
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6A: case 0x6C: case 0x2A: case 0x28:
            {
                byte scale = 0;
                if (type == 0x6A || type == 0x6C) { _pos += 2; scale = _data[_pos++]; }
                else if (type == 0x2A) scale = _data[_pos++];
                else if (type != 0x28) _pos++;
                byte[] v = Bytes(_data[_pos++]);
                if (v.Length == 0) return DBNull.Value;
                switch (type)
                {
                    case 0x26: return v.Length == 8 ? BitConverter.ToInt64(v) : v.Length == 4 ? BitConverter.ToInt32(v) : v.Length == 2 ? BitConverter.ToInt16(v) : v[0];
                    case 0x68: return v[0] != 0;
                    case 0x6D: return v.Length == 8 ? BitConverter.ToDouble(v) : BitConverter.ToSingle(v);
                    case 0x6F: return v.Length == 4 ? SqlEpoch.AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
                        : SqlEpoch.AddDays(BitConverter.ToInt32(v)).AddTicks(BitConverter.ToUInt32(v, 4) * 100000L / 3);
                    case 0x28: return DateTime.MinValue.AddDays(LittleEndian(v, 0, 3));
                    case 0x2A: return DateTime.MinValue.AddDays(LittleEndian(v, v.Length - 3, 3)).AddTicks(LittleEndian(v, 0, v.Length - 3) * (long)Math.Pow(10, 7 - scale));
                    default:
                        byte[] digits = new byte[12];
                        Array.Copy(v, 1, digits, 0, Math.Min(12, v.Length - 1));
                        return new decimal(BitConverter.ToInt32(digits), BitConverter.ToInt32(digits, 4), BitConverter.ToInt32(digits, 8), v[0] == 0, scale);
                }
            }
            default:
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
        }
    }

    #endregion Parameter values

    #region Results

    /// <summary>The one T-SQL rule that the program's statements need and MariaDB lacks.</summary>
    static string Rewrite(string sql)
    {
        return Regex.Replace(sql, @"NVARCHAR\s*\(\s*MAX\s*\)", "LONGTEXT", RegexOptions.IgnoreCase);
    }

    void Execute(BinaryWriter w, string sql, List<KeyValuePair<string, object>> parameters, bool inProcedure)
    {
        byte done = inProcedure ? (byte)0xFF : (byte)0xFD;
        try
        {
            using MySqlCommand cmd = new MySqlCommand(Rewrite(sql), _db);
            foreach (KeyValuePair<string, object> parameter in parameters) cmd.Parameters.AddWithValue(parameter.Key, parameter.Value);
            using MySqlDataReader reader = cmd.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0) continue;
                byte[] types = Columns(w, reader);
                long rows = 0;
                for (; reader.Read(); rows++) Row(w, reader, types);
                Done(w, done, 0x11, rows, 0xC1);
            }
            while (reader.NextResult());
            Done(w, done, (ushort)(reader.RecordsAffected >= 0 ? 0x10 : 0), Math.Max(0, reader.RecordsAffected));
        }
        catch (Exception ex)
        {
            Error(w, (ex as MySqlException)?.Number ?? 0, ex.Message);
            Done(w, done, 0x02, 0);
        }
    }

    static byte[] Columns(BinaryWriter w, MySqlDataReader reader)
    {
        w.Write((byte)0x81);
        w.Write((ushort)reader.FieldCount);
        byte[] types = new byte[reader.FieldCount];
        for (int i = 0; i < reader.FieldCount; i++)
        {
            w.Write(0);
            w.Write((ushort)0x0001);
            Type type = reader.GetFieldType(i);
            types[i] = reader.GetDataTypeName(i) == "BIT" || type == typeof(bool) ? (byte)0x68
                : type == typeof(long) || type == typeof(ulong) || type == typeof(uint) ? (byte)8
                : type == typeof(int) || type == typeof(ushort) ? (byte)4
                : type == typeof(short) || type == typeof(sbyte) ? (byte)2
                : type == typeof(byte) ? (byte)1
                : type == typeof(double) ? (byte)0x6D
                : type == typeof(float) ? (byte)0x6C
                : type == typeof(decimal) ? (byte)0x6A
                : type == typeof(DateTime) ? (byte)0x6F
                : type == typeof(byte[]) ? (byte)0xA5 : (byte)0xE7;
            switch (types[i])
            {
                case 0x68: w.Write(new byte[] { 0x68, 1 }); break;
                case 0x6D: w.Write(new byte[] { 0x6D, 8 }); break;
                case 0x6C: w.Write(new byte[] { 0x6D, 4 }); break;
                case 0x6A: w.Write(new byte[] { 0x6A, 17, 38, Scale(reader, i) }); break;
                case 0x6F: w.Write(new byte[] { 0x6F, 8 }); break;
                case 0xA5: w.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                case 0xE7: w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); break;
                default: w.Write(new byte[] { 0x26, types[i] }); break;
            }
            BVarChar(w, reader.GetName(i));
        }
        return types;
    }

    static byte Scale(MySqlDataReader reader, int column)
    {
        return (byte)(reader.GetColumnSchema()[column].NumericScale ?? 0);
    }

    static void Row(BinaryWriter w, MySqlDataReader reader, byte[] types)
    {
        w.Write((byte)0xD1);
        for (int i = 0; i < types.Length; i++)
        {
            object value = reader.GetValue(i);
            bool isNull = value is DBNull;
            switch (types[i])
            {
                case 0xE7: case 0xA5: Plp(w, isNull ? null : value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)!)); break;
                case 0x68: w.Write(isNull ? new byte[] { 0 } : new byte[] { 1, (byte)(Convert.ToBoolean(value) ? 1 : 0) }); break;
                case 0x6D: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(value)); } break;
                case 0x6C: if (isNull) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToSingle(value)); } break;
                case 0x6F:
                    if (isNull) { w.Write((byte)0); break; }
                    DateTime date = (DateTime)value;
                    w.Write((byte)8);
                    w.Write((date.Date - SqlEpoch).Days);
                    w.Write((uint)Math.Round(date.TimeOfDay.Ticks * 3 / 100000.0));
                    break;
                case 0x6A:
                    if (isNull) { w.Write((byte)0); break; }
                    decimal number = decimal.Truncate((decimal)value * (decimal)Math.Pow(10, Scale(reader, i)));
                    int[] bits = decimal.GetBits(number);
                    w.Write((byte)17);
                    w.Write((byte)(number < 0 ? 0 : 1));
                    w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                    break;
                default:
                    if (isNull) { w.Write((byte)0); break; }
                    w.Write(types[i]);
                    w.Write(BitConverter.GetBytes(Convert.ToInt64(value)), 0, types[i]);
                    break;
            }
        }
    }

    static void Plp(BinaryWriter w, byte[]? bytes)
    {
        if (bytes == null) { w.Write(ulong.MaxValue); return; }
        w.Write((ulong)bytes.Length);
        if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
        w.Write(0);
    }

    #endregion Results

    #region Tokens

    static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
    {
        MemoryStream buffer = new MemoryStream();
        body(new BinaryWriter(buffer, Encoding.Unicode));
        w.Write(token);
        w.Write((ushort)buffer.Length);
        w.Write(buffer.ToArray());
    }

    /// <summary>SqlClient counts rows affected only from a DONE whose command isn't a SELECT (0xC1).</summary>
    static void Done(BinaryWriter w, byte token, ushort status, long rows, ushort command = 0)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }

    static void Error(BinaryWriter w, int number, string message, byte severity = 16)
    {
        Token(w, 0xAA, t =>
        {
            t.Write(number);
            t.Write((byte)1);
            t.Write(severity);
            t.Write((ushort)message.Length);
            t.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(t, "localhost");
            BVarChar(t, "");
            t.Write(1);
        });
    }

    #endregion Tokens
}
