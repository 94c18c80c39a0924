// A stand-in for Microsoft SQL Server (a test/dev replacement, not the real server).
// Builds the TDS tokens of one server message (MS-TDS 2.2.7) and sends it as packets.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal sealed class TdsResponse
    {
        // TYPE_INFO of each Kind (GUIDN, INTN 4, INTN 8, BITN, DATETIMN, FLTN 8, NVARCHAR(4000), NVARCHAR(max)); the NVARCHAR ones carry the collation SQL_Latin1_General_CP1_CI_AS (09 04 D0 00 34).
        private static readonly byte[][] TypeInfos =
        {
            new byte[] { 0x24, 16 }, new byte[] { 0x26, 4 }, new byte[] { 0x26, 8 }, new byte[] { 0x68, 1 }, new byte[] { 0x6F, 8 },
            new byte[] { 0x6D, 8 }, new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 },
            new byte[] { 0xE7, 0xFF, 0xFF, 0x09, 0x04, 0xD0, 0x00, 0x34 },
        };

        private readonly MemoryStream buffer = new MemoryStream();
        private readonly BinaryWriter writer;

        public TdsResponse()
        {
            writer = new BinaryWriter(buffer);
        }

        private enum Kind
        {
            Guid, Int, BigInt, Bit, DateTime, Float, NVarChar, NVarCharMax,
        }

        public void PreLogin()
        {
            // VERSION, ENCRYPTION, INSTOPT, THREADID, MARS as token, offset, length (big-endian); 0xFF; then their data,
            // with ENCRYPTION 0x02: not supported, so the session stays unencrypted.
            writer.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 4, 4, 0, 38, 0, 1, 0xFF });
            writer.Write(new byte[] { 16, 0, 0x03, 0xE8, 0, 0, 0x02, 0, 0, 0, 0, 0, 0 });
        }

        // ENVCHANGE database, ENVCHANGE collation, LOGINACK (TDS 7.4), ENVCHANGE packet size, DONE.
        public void LoginAck(int packetSize)
        {
            Token(0xE3, new byte[] { 1 }, BVarChar("master"), BVarChar("master"));
            Token(0xE3, new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
            Token(0xAD, new byte[] { 1, 0x74, 0x00, 0x00, 0x04 }, BVarChar("Microsoft SQL Server"), new byte[] { 16, 0, 0x03, 0xE8 });
            Token(0xE3, new byte[] { 4 }, BVarChar(packetSize.ToString(CultureInfo.InvariantCulture)), BVarChar("4096"));
            Done(0, 0, 0);
        }

        // status: 0x01 more results follow, 0x02 error, 0x10 count is valid, 0x20 attention acknowledged.
        public void Done(int status, int command, long count)
        {
            writer.Write((byte)0xFD);
            writer.Write((ushort)status);
            writer.Write((ushort)command);
            writer.Write(count);
        }

        // ERROR: number 50000, state 1, severity 16, the message, server name, no procedure, line 1.
        public void Error(string message)
        {
            string text = message.Length > 4000 ? message.Substring(0, 4000) : message;
            Token(0xAA, BitConverter.GetBytes(50000), new byte[] { 1, 16 }, BitConverter.GetBytes((ushort)text.Length), Encoding.Unicode.GetBytes(text),
                BVarChar("SqlServerStandIn"), new byte[] { 0, 1, 0, 0, 0 });
        }

        // COLMETADATA and ROW tokens of a buffered result set; each column's type is decided from its declared type and all its values.
        public void ResultSet(StatementResult result)
        {
            var kinds = new Kind[result.Names.Count];
            writer.Write((byte)0x81);
            writer.Write((ushort)kinds.Length);
            for (int c = 0; c < kinds.Length; c++)
            {
                kinds[c] = KindOf(result.DeclaredTypes[c], result.Rows.Select(row => row[c]).Where(v => v != null).ToList());
                writer.Write(0);
                writer.Write((ushort)0x0001);
                writer.Write(TypeInfos[(int)kinds[c]]);
                writer.Write(BVarChar(result.Names[c]));
            }

            foreach (object[] row in result.Rows)
            {
                writer.Write((byte)0xD1);
                for (int c = 0; c < kinds.Length; c++)
                {
                    Value(kinds[c], row[c]);
                }
            }
        }

        // Sends the message as tabular-result packets (type 4) of at most packetSize bytes each.
        public void Send(Stream stream, int packetSize)
        {
            byte[] payload = buffer.ToArray();
            int chunk = packetSize - 8, id = 1;
            for (int offset = 0; offset == 0 || offset < payload.Length; offset += chunk)
            {
                int length = Math.Min(chunk, payload.Length - offset);
                byte[] packet = new byte[8 + length];
                packet[0] = 4;
                packet[1] = (byte)(offset + length >= payload.Length ? 1 : 0);
                BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
                packet[6] = (byte)id++;
                Array.Copy(payload, offset, packet, 8, length);
                stream.Write(packet);
            }

            stream.Flush();
        }

        private static Kind KindOf(string declared, List<object> values)
        {
            Kind? kind = declared switch
            {
                null => null,
                "uniqueidentifier" => Kind.Guid,
                "bit" => Kind.Bit,
                "int" or "smallint" or "tinyint" => Kind.Int,
                "bigint" => Kind.BigInt,
                "datetime" or "datetime2" or "date" or "smalldatetime" => Kind.DateTime,
                "float" or "real" or "decimal" or "numeric" or "money" or "smallmoney" => Kind.Float,
                _ => Kind.NVarChar,
            };
            if (kind == null || !values.All(v => Fits(kind.Value, v)))
            {
                kind = values.Count == 0 ? Kind.NVarChar
                    : values.All(v => v is long) ? Kind.BigInt
                    : values.All(v => v is long or double) ? Kind.Float
                    : values.All(v => v is string s && Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d{1,7})?$")) ? Kind.DateTime
                    : Kind.NVarChar;
            }

            return kind == Kind.NVarChar && values.Any(v => AsText(v).Length > 4000) ? Kind.NVarCharMax : kind.Value;
        }

        private static bool Fits(Kind kind, object value)
        {
            return kind switch
            {
                Kind.Guid => value is string s && Regex.IsMatch(s, "^[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}$"),
                // '' is 0 in an int column, as SQL Server converts it.
                Kind.Int => value is "" || value is long l && l >= int.MinValue && l <= int.MaxValue,
                Kind.BigInt => value is long or "",
                Kind.DateTime => value is string s && SqlEngine.ParseDateTime(s) != null,
                Kind.Bit or Kind.Float => value is long or double,
                _ => true,
            };
        }

        private void Value(Kind kind, object value)
        {
            byte[] bytes = value == null ? null : kind switch
            {
                Kind.Guid => Guid.Parse((string)value).ToByteArray(),
                Kind.Int => BitConverter.GetBytes((int)(value as long? ?? 0)),
                Kind.BigInt => BitConverter.GetBytes(value as long? ?? 0),
                Kind.Bit => new[] { (byte)(Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0 ? 1 : 0) },
                Kind.DateTime => DateTimeBytes(SqlEngine.ParseDateTime((string)value).Value),
                Kind.Float => BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)),
                _ => Encoding.Unicode.GetBytes(AsText(value)),
            };
            if (kind == Kind.NVarCharMax)
            {
                // PLP: total length (all ones for NULL), the data as one chunk (none when empty), a zero terminator.
                writer.Write(bytes == null ? ulong.MaxValue : (ulong)bytes.Length);
                writer.Write(bytes == null ? Array.Empty<byte>() : bytes.Length == 0 ? new byte[4]
                    : BitConverter.GetBytes(bytes.Length).Concat(bytes).Concat(new byte[4]).ToArray());
            }
            else
            {
                writer.Write(kind == Kind.NVarChar ? BitConverter.GetBytes((ushort)(bytes?.Length ?? 0xFFFF)) : new[] { (byte)(bytes?.Length ?? 0) });
                writer.Write(bytes ?? Array.Empty<byte>());
            }
        }

        // DATETIME: days since 1900-01-01, then 1/300 seconds since midnight.
        private static byte[] DateTimeBytes(DateTime value)
        {
            long ticks = (long)Math.Round(value.TimeOfDay.TotalMilliseconds * 0.3);
            int days = (value.Date - new DateTime(1900, 1, 1)).Days + (int)(ticks / 25920000);
            return BitConverter.GetBytes(days).Concat(BitConverter.GetBytes((int)(ticks % 25920000))).ToArray();
        }

        private static string AsText(object value)
        {
            return value switch
            {
                byte[] bytes => "0x" + Convert.ToHexString(bytes),
                double d => d.ToString("R", CultureInfo.InvariantCulture),
                _ => Convert.ToString(value, CultureInfo.InvariantCulture),
            };
        }

        // A token whose body follows a 2-byte length.
        private void Token(int token, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(part => part).ToArray();
            writer.Write((byte)token);
            writer.Write((ushort)body.Length);
            writer.Write(body);
        }

        private static byte[] BVarChar(string text)
        {
            text = text.Length > 128 ? text.Substring(0, 128) : text;
            return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
        }
    }
}
