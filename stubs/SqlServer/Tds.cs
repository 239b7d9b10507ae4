// TDS encoding for the SQL Server stand-in: the tokens it writes, the typed parameter values it
// reads, and the column types of its results.
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    public class TokenWriter
    {
        readonly MemoryStream _data = new MemoryStream();

        public int Length { get { return (int)_data.Length; } }
        public byte[] ToArray() { return _data.ToArray(); }
        public void Byte(int b) { _data.WriteByte((byte)b); }
        public void Bytes(byte[] b) { _data.Write(b, 0, b.Length); }
        public void UShort(int v) { Bytes(BitConverter.GetBytes((ushort)v)); }
        public void UShortBE(int v) { Byte(v >> 8); Byte(v); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }

        public static byte[] BVarChar(string s)
        {
            byte[] text = Encoding.Unicode.GetBytes(s);
            byte[] result = new byte[text.Length + 1];
            result[0] = (byte)s.Length;
            text.CopyTo(result, 1);
            return result;
        }

        public void Done(byte token, int status, long rows)
        {
            Byte(token);
            UShort(status);
            UShort(0xC1);
            Long(rows);
        }

        public void EnvChange(int type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort(1 + newValue.Length + oldValue.Length);
            Byte(type);
            Bytes(newValue);
            Bytes(oldValue);
        }

        public void Error(string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = BVarChar("standin"), proc = BVarChar("");
            Byte(0xAA);
            UShort(4 + 1 + 1 + 2 + text.Length + server.Length + proc.Length + 4);
            Int(50000);
            Byte(1);
            Byte(16);
            UShort(message.Length);
            Bytes(text);
            Bytes(server);
            Bytes(proc);
            Int(1);
        }
    }

    public class TdsReader
    {
        readonly byte[] _data;
        int _pos;

        public TdsReader(byte[] data, int position)
        {
            _data = data;
            _pos = position;
        }

        public bool End { get { return _pos >= _data.Length; } }
        public int Byte() { return _data[_pos++]; }
        public int UShort() { _pos += 2; return BitConverter.ToUInt16(_data, _pos - 2); }
        public int Int() { _pos += 4; return BitConverter.ToInt32(_data, _pos - 4); }
        public long Long() { _pos += 8; return BitConverter.ToInt64(_data, _pos - 8); }

        public byte[] Bytes(int n)
        {
            byte[] b = new byte[n];
            Array.Copy(_data, _pos, b, 0, n);
            _pos += n;
            return b;
        }

        public string Chars(int n) { return Encoding.Unicode.GetString(Bytes(n * 2)); }

        /// <summary>
        /// A parameter's TYPE_INFO and value, as the value SQLite is given: GUIDs as text, decimals
        /// as double. The types are those the library sends.
        /// </summary>
        public object TypedValue()
        {
            int type = Byte();
            switch (type)
            {
                case 0x26: // INTN
                {
                    Byte();
                    int len = Byte();
                    if (len == 0) return DBNull.Value;
                    byte[] b = Bytes(len);
                    return len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                }
                case 0x24: // GUIDN
                {
                    Byte();
                    int len = Byte();
                    return len == 0 ? (object)DBNull.Value : new Guid(Bytes(16)).ToString();
                }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN, as SqlClient sends a decimal
                {
                    Byte();
                    Byte();
                    int scale = Byte();
                    int len = Byte();
                    if (len == 0) return DBNull.Value;
                    int sign = Byte();
                    BigInteger magnitude = new BigInteger(Bytes(len - 1), isUnsigned: true);
                    double value = (double)magnitude / Math.Pow(10, scale);
                    return sign == 1 ? value : -value;
                }
                case 0xE7: // NVARCHAR
                {
                    int max = UShort();
                    Bytes(5);
                    byte[] b = max == 0xFFFF ? Plp() : Short();
                    return b == null ? (object)DBNull.Value : Encoding.Unicode.GetString(b);
                }
                default:
                    // Only integer, GUID, decimal and nvarchar parameters are read. Any other
                    // type, such as a datetime or varbinary parameter that SQL Server accepts,
                    // throws an InvalidDataException here.
                    throw new InvalidDataException("parameter type 0x" + type.ToString("X2") + " is not served");
            }
        }

        byte[] Short()
        {
            int len = UShort();
            return len == 0xFFFF ? null : Bytes(len);
        }

        byte[] Plp()
        {
            if (Long() == -1)
                return null;
            MemoryStream m = new MemoryStream();
            for (int chunk = Int(); chunk != 0; chunk = Int())
                m.Write(Bytes(chunk), 0, chunk);
            return m.ToArray();
        }
    }

    /// <summary>
    /// The TDS type of a result column, from the type declared in the schema, or for an
    /// expression from its values: integers as int, reals as float, the rest as nvarchar.
    /// </summary>
    public class ColumnType
    {
        enum Kind { Integer, Float, Decimal, Guid, DateTime, Text, TextMax }

        Kind _kind;
        int _size, _precision, _scale;
        /// <summary>
        /// Every nvarchar column carries these same collation bytes, where SQL Server sends each
        /// column's own collation.
        /// </summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public static ColumnType From(string declared, System.Collections.Generic.List<object[]> rows, int column)
        {
            string d = (declared ?? "").Trim().ToLowerInvariant();
            ColumnType t = new ColumnType { _kind = Kind.Text, _size = 8000 };
            // An expression column or a SQLite-typed column takes its type from the first non-null
            // value in the rows. If all values are null, or the rows are empty, it stays
            // nvarchar(4000). SQL Server instead types an expression from the expression itself,
            // whatever the values.
            if (d == "" || d == "integer" || d == "real" || d == "text" || d == "blob")
            {
                foreach (object[] row in rows)
                {
                    if (row[column] is long) { t._kind = Kind.Integer; t._size = 4; }
                    else if (row[column] is double) { t._kind = Kind.Float; t._size = 8; }
                    else if (row[column] is DBNull) continue;
                    break;
                }
            }
            else if (d == "tinyint") { t._kind = Kind.Integer; t._size = 1; }
            else if (d == "int") { t._kind = Kind.Integer; t._size = 4; }
            else if (d == "bigint") { t._kind = Kind.Integer; t._size = 8; }
            else if (d == "float" || d == "real") { t._kind = Kind.Float; t._size = 8; }
            else if (d == "uniqueidentifier") { t._kind = Kind.Guid; t._size = 16; }
            else if (d == "datetime") { t._kind = Kind.DateTime; t._size = 8; }
            else if (d.StartsWith("decimal") || d.StartsWith("numeric"))
            {
                string[] ps = d.Contains("(") ? d.Substring(d.IndexOf('(') + 1).TrimEnd(')').Split(',') : new[] { "18", "0" };
                t._kind = Kind.Decimal;
                t._precision = int.Parse(ps[0].Trim());
                t._scale = ps.Length > 1 ? int.Parse(ps[1].Trim()) : 0;
                t._size = t._precision <= 9 ? 5 : t._precision <= 19 ? 9 : t._precision <= 28 ? 13 : 17;
            }
            else if (d.Contains("("))
            {
                // nvarchar(max) is declared to SQLite as nvarchar(1073741823).
                long chars = long.Parse(d.Substring(d.IndexOf('(') + 1).TrimEnd(')'));
                if (chars > 4000)
                    t._kind = Kind.TextMax;
                else
                    t._size = (int)chars * 2;
            }
            return t;
        }

        public void WriteTypeInfo(TokenWriter w)
        {
            switch (_kind)
            {
                case Kind.Integer: w.Byte(0x26); w.Byte(_size); break;
                case Kind.Float: w.Byte(0x6D); w.Byte(8); break;
                case Kind.Guid: w.Byte(0x24); w.Byte(16); break;
                case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                case Kind.Decimal: w.Byte(0x6A); w.Byte(_size); w.Byte(_precision); w.Byte(_scale); break;
                default:
                    w.Byte(0xE7);
                    w.UShort(_kind == Kind.TextMax ? 0xFFFF : _size);
                    w.Bytes(Collation);
                    break;
            }
        }

        public void WriteValue(TokenWriter w, object value)
        {
            bool isNull = value == null || value is DBNull;
            if (_kind == Kind.Text)
            {
                if (isNull) { w.UShort(0xFFFF); return; }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.UShort(text.Length);
                w.Bytes(text);
                return;
            }
            if (_kind == Kind.TextMax)
            {
                if (isNull) { w.Long(-1); return; }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.Long(text.Length);
                if (text.Length > 0) { w.Int(text.Length); w.Bytes(text); }
                w.Int(0);
                return;
            }
            if (isNull) { w.Byte(0); return; }

            w.Byte(_size);
            switch (_kind)
            {
                case Kind.Integer:
                    byte[] b = BitConverter.GetBytes(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    w.Bytes(b.AsSpan(0, _size).ToArray());
                    break;
                case Kind.Float:
                    w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
                    break;
                case Kind.Guid:
                    w.Bytes(Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture)).ToByteArray());
                    break;
                case Kind.DateTime:
                    DateTime dt = DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                    long ticks = (long)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    w.Int(days);
                    w.Int((int)ticks);
                    break;
                case Kind.Decimal:
                    decimal d = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    BigInteger scaled = new BigInteger(Math.Round(d * (decimal)Math.Pow(10, _scale)));
                    w.Byte(scaled.Sign < 0 ? 0 : 1);
                    byte[] magnitude = new byte[_size - 1];
                    BigInteger.Abs(scaled).ToByteArray(isUnsigned: true).CopyTo(magnitude, 0);
                    w.Bytes(magnitude);
                    break;
            }
        }
    }
}
