// Part of the SQL Server stand-in: writes TDS reply tokens, giving each result column the TDS type
// of the .NET type Mono.Data.Sqlite reads for the column the table declares.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Every decimal here is described with precision 38 and scale 5 and sent truncated to five
    /// decimal places. SQL Server instead sends the column's declared precision and scale and the
    /// digits it stored.
    /// </summary>
    internal class TokenWriter
    {
        private readonly MemoryStream cOut = new MemoryStream();

        public void Byte(byte b) { cOut.WriteByte(b); }
        public void Bytes(byte[] b) { cOut.Write(b, 0, b.Length); }
        public void Write(byte[] b) { Bytes(b); }
        public void UShort(int v) { Bytes(BitConverter.GetBytes((ushort)v)); }
        public byte[] ToArray() { return cOut.ToArray(); }

        private void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(byte type, string value, string old)
        {
            Byte(0xE3); UShort(3 + 2 * (value.Length + old.Length)); Byte(type); BVarChar(value); BVarChar(old);
        }

        public void Error(int number, byte severity, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message), server = Encoding.Unicode.GetBytes("StandIn");
            Byte(0xAA); UShort(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4);
            Bytes(BitConverter.GetBytes(number)); Byte(1); Byte(severity);
            UShort(message.Length); Bytes(text); Byte((byte)(server.Length / 2)); Bytes(server); Byte(0);
            Bytes(BitConverter.GetBytes(1));
        }

        public void Results(SqliteDataReader r, List<object[]> rows)
        {
            Type[] types = new Type[r.FieldCount];
            Byte(0x81); UShort(r.FieldCount);
            for (int i = 0; i < r.FieldCount; i++)
            {
                types[i] = ColumnType(r, i, rows);
                Bytes(BitConverter.GetBytes(0)); UShort(0x0009);
                TypeInfo(types[i]);
                BVarChar(r.GetName(i));
            }
            foreach (object[] row in rows)
            {
                Byte(0xD1);
                for (int i = 0; i < row.Length; i++) Value(types[i], row[i]);
            }
        }

        /// <summary>The declared type's .NET type, else that of the first value that is not null.</summary>
        private static Type ColumnType(SqliteDataReader r, int i, List<object[]> rows)
        {
            if (!string.IsNullOrEmpty(r.GetDataTypeName(i)) && r.GetFieldType(i) != typeof(object)) return r.GetFieldType(i);
            foreach (object[] row in rows) if (row[i] != DBNull.Value) return row[i].GetType();
            // Every value can be null when the declared type gives SQLite no .NET type other than
            // object. Such a column is then described as bigint, while SQL Server always describes
            // a column by its declared type.
            return typeof(long);
        }

        private void TypeInfo(Type t)
        {
            if (t == typeof(bool)) { Byte(0x68); Byte(1); }
            else if (t == typeof(short) || t == typeof(int) || t == typeof(long) || t == typeof(byte)) { Byte(0x26); Byte((byte)Size(t)); }
            else if (t == typeof(double) || t == typeof(float)) { Byte(0x6D); Byte(8); }
            else if (t == typeof(decimal)) { Byte(0x6C); Byte(17); Byte(38); Byte(5); }
            else if (t == typeof(DateTime)) { Byte(0x6F); Byte(8); }
            else if (t == typeof(byte[])) { Byte(0xA5); UShort(0xFFFF); }
            else { Byte(0xE7); UShort(0xFFFF); Bytes(new byte[] { 9, 4, 0xD0, 0, 0x34 }); }
        }

        private static int Size(Type t)
        {
            return t == typeof(byte) ? 1 : t == typeof(short) ? 2 : t == typeof(int) ? 4 : 8;
        }

        private void Value(Type t, object v)
        {
            bool plp = t == typeof(byte[]) || !(t == typeof(bool) || t == typeof(short) || t == typeof(int) || t == typeof(long) || t == typeof(byte)
                || t == typeof(double) || t == typeof(float) || t == typeof(decimal) || t == typeof(DateTime));
            if (v == DBNull.Value || v == null)
            {
                if (plp) Bytes(BitConverter.GetBytes(ulong.MaxValue)); else Byte(0);
                return;
            }
            if (t == typeof(bool)) { Byte(1); Byte((byte)(Convert.ToBoolean(v) ? 1 : 0)); }
            else if (t == typeof(short) || t == typeof(int) || t == typeof(long) || t == typeof(byte))
            {
                int n = Size(t);
                Byte((byte)n);
                byte[] b = BitConverter.GetBytes(Convert.ToInt64(v));
                cOut.Write(b, 0, n);
            }
            else if (t == typeof(double) || t == typeof(float)) { Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
            else if (t == typeof(decimal))
            {
                decimal d = Convert.ToDecimal(v);
                int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * 100000m));
                Byte(17); Byte((byte)(d < 0 ? 0 : 1));
                foreach (int part in new[] { bits[0], bits[1], bits[2], 0 }) Bytes(BitConverter.GetBytes(part));
            }
            else if (t == typeof(DateTime))
            {
                DateTime d = Convert.ToDateTime(v);
                Byte(8);
                Bytes(BitConverter.GetBytes((d.Date - new DateTime(1900, 1, 1)).Days));
                Bytes(BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)));
            }
            else
            {
                byte[] b = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v));
                Bytes(BitConverter.GetBytes((ulong)b.Length));
                if (b.Length > 0) { Bytes(BitConverter.GetBytes(b.Length)); Bytes(b); }
                Bytes(BitConverter.GetBytes(0));
            }
        }
    }
}
