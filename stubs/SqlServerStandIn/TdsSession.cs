// A stand-in for Microsoft SQL Server (a test/dev replacement, not the real server).
// One client connection: reads TDS 7.4 messages (PRELOGIN, LOGIN7, SQL batch, sp_executesql RPC,
// attention) and answers each from the shared SQLite engine.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class TdsSession
    {
        private readonly Stream stream;
        private readonly SqlEngine engine;
        private int packetSize = 4096;
        private byte[] data;
        private BinaryReader reader;

        public TdsSession(Stream stream, SqlEngine engine)
        {
            this.stream = stream;
            this.engine = engine;
        }

        // Serves messages until the client closes the connection.
        public void Run()
        {
            for (int type; (type = ReadMessage()) >= 0;)
            {
                var response = new TdsResponse();
                try
                {
                    switch (type)
                    {
                        case 18:
                            response.PreLogin();
                            break;
                        case 16:
                            // Only the requested packet size is read from LOGIN7; the user name
                            // and password are never checked, so any login succeeds, unlike SQL
                            // Server, which refuses credentials it cannot authenticate.
                            reader.ReadBytes(8);
                            int requested = reader.ReadInt32();
                            packetSize = requested >= 512 && requested <= 32767 ? requested : 4096;
                            response.LoginAck(packetSize);
                            break;
                        case 1:
                            reader.BaseStream.Position = reader.ReadInt32();
                            Answer(response, engine.Execute(Encoding.Unicode.GetString(reader.ReadBytes((int)reader.BaseStream.Length)), null));
                            break;
                        case 3:
                            Rpc(response);
                            break;
                        case 6:
                            response.Done(0x20, 0, 0);
                            break;
                        // Other message types, such as bulk load, end in an error here; SQL Server
                        // accepts them.
                        default:
                            throw new NotSupportedException($"TDS message type {type} is not supported by the stand-in.");
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    response = new TdsResponse();
                    response.Error(e.Message);
                    response.Done(0x02, 0, 0);
                }

                response.Send(stream, packetSize);
            }
        }

        private static void Answer(TdsResponse response, List<StatementResult> results)
        {
            results = results.Count > 0 ? results : new List<StatementResult> { new StatementResult() };
            for (int i = 0; i < results.Count; i++)
            {
                StatementResult result = results[i];
                int more = i < results.Count - 1 ? 0x01 : 0;
                if (result.Error != null)
                {
                    response.Error(result.Error);
                }
                else if (result.IsQuery)
                {
                    response.ResultSet(result);
                }

                int count = result.Error == null && (result.IsQuery || result.Command != 0) ? 0x10 : 0;
                response.Done(count | more | (result.Error != null ? 0x02 : 0), result.Command, result.Affected);
            }
        }

        // sp_executesql: the statement, the declarations, then the named parameters.
        private void Rpc(TdsResponse response)
        {
            reader.BaseStream.Position = reader.ReadInt32();
            int nameLength = reader.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? reader.ReadUInt16().ToString() : Encoding.Unicode.GetString(reader.ReadBytes(nameLength * 2));
            // Only sp_executesql, by name or by procedure id 10, is run; any other procedure call
            // gets an error, whereas SQL Server runs any stored procedure that exists.
            if (procedure != "10" && !procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException($"The stand-in runs only sp_executesql, not {procedure}.");
            }

            reader.ReadUInt16();
            var values = new List<(string Name, object Value)>();
            while (reader.BaseStream.Position < data.Length && data[reader.BaseStream.Position] < 0x80)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                // The parameter's status flags are skipped, so an output parameter acts as input
                // and no value comes back for it, unlike SQL Server.
                reader.ReadByte();
                values.Add((name.StartsWith('@') ? name : "@" + name, ReadValue()));
            }

            // The declaration string is dropped: each parameter keeps the type its TDS value
            // carries instead of being converted to its declared type as SQL Server does.
            var parameters = values.Skip(2).ToDictionary(p => p.Name, p => p.Value, StringComparer.OrdinalIgnoreCase);
            Answer(response, engine.Execute(values.Count > 0 ? (string)values[0].Value : "", parameters));
        }

        // One parameter's TYPE_INFO and value, turned into what SQLite stores for it.
        private object ReadValue()
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case 0x24 or 0x26 or 0x68 or 0x6D or 0x6F:
                    reader.ReadByte();
                    byte[] bytes = reader.ReadBytes(reader.ReadByte());
                    return bytes.Length == 0 ? null : type switch
                    {
                        0x24 => new Guid(bytes).ToString(),
                        0x68 => bytes[0] != 0 ? 1L : 0L,
                        0x6D => bytes.Length == 4 ? (double)(decimal)BitConverter.ToSingle(bytes) : BitConverter.ToDouble(bytes),
                        0x6F => SqlEngine.FormatDateTime(
                            new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytes, 4) / 0.3))),
                        _ => bytes.Length switch { 1 => bytes[0], 2 => BitConverter.ToInt16(bytes), 4 => BitConverter.ToInt32(bytes), _ => (object)BitConverter.ToInt64(bytes) },
                    };
                case 0x6A or 0x6C:
                    reader.ReadBytes(2);
                    byte scale = reader.ReadByte();
                    byte[] number = reader.ReadBytes(reader.ReadByte());
                    byte[] magnitude = number.Skip(1).Concat(new byte[16]).ToArray();
                    return number.Length == 0 ? null : (double)new decimal(
                        BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), number[0] == 0, scale);
                case 0xE7 or 0x63:
                    // NVARCHAR (PLP when max) or NTEXT, with its collation.
                    bool isLong = type == 0x63, plp = !isLong && reader.ReadUInt16() == 0xFFFF;
                    reader.ReadBytes(isLong ? 4 + 5 : 5);
                    int length = plp ? -2 : isLong ? reader.ReadInt32() : reader.ReadUInt16() is var n && n == 0xFFFF ? -1 : n;
                    byte[] raw = length == -2 ? Plp() : length < 0 ? null : reader.ReadBytes(length);
                    return raw == null ? null : Encoding.Unicode.GetString(raw);
                default:
                    throw new NotSupportedException($"Parameter type 0x{type:X2} is not supported by the stand-in.");
            }
        }

        // PLP: total length (all ones for NULL), then chunks each with its length, up to a zero length.
        private byte[] Plp()
        {
            if (reader.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }

            var all = new MemoryStream();
            for (int chunk; (chunk = reader.ReadInt32()) > 0;)
            {
                all.Write(reader.ReadBytes(chunk));
            }

            return all.ToArray();
        }

        // Reads one whole message (its packets up to end-of-message); returns its type, or -1 once the client has gone.
        private int ReadMessage()
        {
            var message = new MemoryStream();
            var header = new byte[8];
            int type = -1;
            try
            {
                do
                {
                    stream.ReadExactly(header);
                    type = type < 0 ? header[0] : type;
                    var payload = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
                    stream.ReadExactly(payload);
                    message.Write(payload);
                }
                while ((header[1] & 0x01) == 0);
            }
            catch (Exception e) when (e is EndOfStreamException || e is IOException || e is ObjectDisposedException)
            {
                return -1;
            }

            data = message.ToArray();
            reader = new BinaryReader(new MemoryStream(data));
            return type;
        }
    }
}
