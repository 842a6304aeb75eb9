// Stand-in for SQL Server: the TDS messages (MS-TDS) that Mono's SqlClient sends and reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace HelpDesk.SqlServerStandIn
{
    class Tds
    {
        const int PacketSize = 4096;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        readonly MemoryStream body = new MemoryStream();
        readonly BinaryWriter w;

        public Tds() { w = new BinaryWriter(body, Encoding.Unicode); }

        // ---- reading the client's messages ----

        public static byte[] ReadMessage(Stream stream, out int type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadFull(stream, header, 8)) { return null; }
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFull(stream, payload, payload.Length)) { return null; }
                message.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0) { return message.ToArray(); }
            }
        }

        static bool ReadFull(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) <= 0) { return false; }
            }
            return true;
        }

        public static string BatchText(byte[] message)
        {
            int headers = BitConverter.ToInt32(message, 0);
            return Encoding.Unicode.GetString(message, headers, message.Length - headers);
        }

        // sp_executesql: the statement, the parameters' declarations, then each parameter's value.
        public static Dictionary<string, object> RpcParameters(byte[] message, out string sql)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            r.BaseStream.Position = BitConverter.ToInt32(message, 0);
            ushort nameLength = r.ReadUInt16();
            if (nameLength == 0xFFFF) { r.ReadUInt16(); } else { r.ReadBytes(nameLength * 2); }
            r.ReadUInt16();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            sql = null;
            for (int i = 0; r.BaseStream.Position < message.Length; i++)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadByte();
                object value = ReadValue(r);
                if (i == 0) { sql = (string)value; }
                else if (i > 1) { parameters[name] = value; }
            }
            return parameters;
        }

        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
                    r.ReadByte();
                    int length = r.ReadByte();
                    if (length == 0) { return DBNull.Value; }
                    if (type == 0x6D) { return length == 4 ? r.ReadSingle() : r.ReadDouble(); }
                    if (type == 0x6F) { return FromDateTime(r.ReadInt32(), r.ReadUInt32()).ToString(TSql.DateFormat); }
                    switch (length)
                    {
                        case 1: return (long)r.ReadByte();
                        case 2: return (long)r.ReadInt16();
                        case 4: return (long)r.ReadInt32();
                        default: return r.ReadInt64();
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, BIGVARCHAR, BIGCHAR
                case 0xA5: case 0xAD:                       // BIGVARBINARY, BIGBINARY
                    ushort max = r.ReadUInt16();
                    bool binary = type == 0xA5 || type == 0xAD;
                    // The five collation bytes of a char or varchar parameter are skipped and its
                    // bytes are read as code page 1252, where SQL Server decodes them by that
                    // collation.
                    if (!binary) { r.ReadBytes(5); }
                    byte[] data = max == 0xFFFF ? ReadPlp(r) : ReadShortLength(r);
                    if (data == null) { return DBNull.Value; }
                    if (binary) { return data; }
                    return (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(data);
                default:
                    throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
            }
        }

        static byte[] ReadShortLength(BinaryReader r)
        {
            ushort length = r.ReadUInt16();
            return length == 0xFFFF ? null : r.ReadBytes(length);
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue) { return null; }
            MemoryStream data = new MemoryStream();
            for (uint chunk; (chunk = r.ReadUInt32()) > 0; ) { data.Write(r.ReadBytes((int)chunk), 0, (int)chunk); }
            return data.ToArray();
        }

        static DateTime FromDateTime(int days, uint ticks)
        {
            return Epoch.AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
        }

        // ---- writing the replies ----

        public void PreLoginReply()
        {
            byte[][] options = {
                new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, // VERSION
                new byte[] { 0x02 },                    // ENCRYPTION: not supported
                new byte[] { 0 },                       // INSTOPT
                new byte[] { 0, 0, 0, 0 },              // THREADID
                new byte[] { 0 } };                     // MARS off
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write((byte)i);
                WriteBigEndian(offset);
                WriteBigEndian(options[i].Length);
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] option in options) { w.Write(option); }
        }

        void WriteBigEndian(int value)
        {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }

        public void LoginReply()
        {
            // The LOGINACK's TDS and server versions are fixed bytes, whatever version the
            // client's login asked for, where SQL Server answers with the TDS version it agrees
            // on.
            Token(0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 0x04 }); BVarChar(t, "Microsoft SQL Server"); t.Write(new byte[] { 15, 0, 0x07, 0xD0 }); });
            // The database is always reported as HelpDesk, whatever database the login named, and
            // every statement goes to the one SQLite file; SQL Server opens the database the login
            // asks for.
            Token(0xE3, t => { t.Write((byte)1); BVarChar(t, "HelpDesk"); BVarChar(t, "master"); });
            Token(0xE3, t => { t.Write((byte)7); t.Write((byte)Collation.Length); t.Write(Collation); t.Write((byte)0); });
            Token(0xE3, t => { t.Write((byte)4); BVarChar(t, PacketSize.ToString()); BVarChar(t, PacketSize.ToString()); });
            Done(0xFD, 0, 0);
        }

        void Token(byte token, Action<BinaryWriter> write)
        {
            MemoryStream data = new MemoryStream();
            write(new BinaryWriter(data, Encoding.Unicode));
            w.Write(token);
            w.Write((ushort)data.Length);
            w.Write(data.ToArray());
        }

        static void BVarChar(BinaryWriter t, string text)
        {
            t.Write((byte)text.Length);
            t.Write(Encoding.Unicode.GetBytes(text));
        }

        public void Error(string message)
        {
            Token(0xAA, t =>
            {
                t.Write(50000);
                t.Write((byte)1);
                t.Write((byte)16);
                t.Write((ushort)message.Length);
                t.Write(Encoding.Unicode.GetBytes(message));
                BVarChar(t, "HelpDesk");
                BVarChar(t, "");
                t.Write(1);
            });
        }

        public void Done(byte token, ushort status, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }

        public void ReturnStatus(int value)
        {
            w.Write((byte)0x79);
            w.Write(value);
        }

        enum Kind { Int, Float, DateTime, Binary, Text }

        // COLMETADATA and a ROW for each row; the column's type comes from its values, else its declaration.
        public long Rows(SqliteDataReader reader)
        {
            int n = reader.FieldCount;
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[n];
                reader.GetValues(row);
                rows.Add(row);
            }
            Kind[] kinds = new Kind[n];
            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                Type type = reader.GetFieldType(i);
                foreach (object[] row in rows)
                {
                    if (row[i] != DBNull.Value) { type = row[i].GetType(); break; }
                }
                // Whole numbers and booleans go out as 4-byte int and every real as 8-byte float,
                // where SQL Server types each column by its declaration, such as bigint, bit or
                // decimal.
                kinds[i] = type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(byte) || type == typeof(bool) ? Kind.Int
                    : type == typeof(double) || type == typeof(float) || type == typeof(decimal) ? Kind.Float
                    : type == typeof(DateTime) ? Kind.DateTime
                    : type == typeof(byte[]) ? Kind.Binary : Kind.Text;
                w.Write(0);
                // Every column is flagged nullable, whatever its declaration.
                w.Write((ushort)0x0001);
                switch (kinds[i])
                {
                    case Kind.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                    case Kind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                    case Kind.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                    // Binary and text columns are always sent as varbinary(max) and nvarchar(max),
                    // whatever length they were declared with.
                    case Kind.Binary: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                }
                BVarChar(w, reader.GetName(i));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    object value = row[i];
                    bool isNull = value == DBNull.Value;
                    switch (kinds[i])
                    {
                        case Kind.Int:
                            w.Write((byte)(isNull ? 0 : 4));
                            if (!isNull) { w.Write(Convert.ToInt32(value)); }
                            break;
                        case Kind.Float:
                            w.Write((byte)(isNull ? 0 : 8));
                            if (!isNull) { w.Write(Convert.ToDouble(value)); }
                            break;
                        case Kind.DateTime:
                            w.Write((byte)(isNull ? 0 : 8));
                            if (!isNull) { WriteDateTime((DateTime)value); }
                            break;
                        default:
                            WritePlp(isNull ? null : value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value)));
                            break;
                    }
                }
            }
            return rows.Count;
        }

        void WriteDateTime(DateTime value)
        {
            int ticks = (int)Math.Round(value.TimeOfDay.TotalMilliseconds * 0.3);
            w.Write((value.Date - Epoch).Days + ticks / (300 * 86400));
            w.Write(ticks % (300 * 86400));
        }

        void WritePlp(byte[] data)
        {
            if (data == null) { w.Write(ulong.MaxValue); return; }
            w.Write((ulong)data.Length);
            if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
            w.Write(0);
        }

        // The reply goes out as type 4 (tabular result) packets, the last one marked end of message.
        public void Send(Stream stream)
        {
            byte[] data = body.ToArray();
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length >= data.Length;
                int total = length + 8;
                // The packet header's SPID bytes stay zero, where SQL Server puts the session's id
                // there.
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(total >> 8), (byte)total, 0, 0, packetId++, 0 }, 0, 8);
                stream.Write(data, offset, length);
                offset += length;
            } while (offset < data.Length);
            stream.Flush();
        }
    }
}
