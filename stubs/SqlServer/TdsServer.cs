// Stand-in for SQL Server: speaks the part of TDS 7.4 that SqlClient uses (PRELOGIN without
// encryption, LOGIN7, SQL batches and sp_executesql calls) on 127.0.0.1 and hands each statement,
// unchanged, to one SQLite database file through Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class TdsServer : IDisposable
    {
        private const int PacketSize = 4096;
        private const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
        private static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        // Latin1_General_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Regex LeadingSet = new Regex(@"^\s*SET\s+(\w+)\s+(ON|OFF)\s*;?", RegexOptions.IgnoreCase);
        private static readonly Regex TrailingSet = new Regex(@"\s*SET\s+(\w+)\s+(ON|OFF)\s*;?\s*$", RegexOptions.IgnoreCase);

        private readonly TcpListener Listener;
        private readonly SqliteConnection Database;

        /// <summary>
        /// The SET options of one connection that change what a statement returns.
        /// </summary>
        private class Session
        {
            public bool FmtOnly;
            public bool BrowseTable;
        }

        public int Port { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1 at Port (0 picks a free one) and keeps the data in DatabaseFile.
        /// </summary>
        public TdsServer(int Port, string DatabaseFile)
        {
            Database = new SqliteConnection("Data Source=" + DatabaseFile);
            Database.Open();
            // This stub listens only on the loopback address, whereas SQL Server takes connections
            // on its configured network addresses.
            Listener = new TcpListener(IPAddress.Loopback, Port);
            Listener.Start();
            this.Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Listener.Stop();
            lock (Database)
            {
                Database.Dispose();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient Client = Listener.AcceptTcpClient();
                    new Thread(() => Serve(Client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient Client)
        {
            Session State = new Session();
            try
            {
                using (Client)
                using (NetworkStream Stream = Client.GetStream())
                {
                    byte Type;
                    byte[] Message;
                    while ((Message = Receive(Stream, out Type)) != null)
                    {
                        byte[] Reply;
                        try
                        {
                            switch (Type)
                            {
                                case 0x12: Reply = Prelogin(); break;
                                case 0x10: Reply = Login(); break;
                                case 0x01: Reply = Batch(State, Message); break;
                                case 0x03: Reply = Rpc(State, Message); break;
                                // An attention is answered at once with a DONE carrying the
                                // attention bit. The previous statement has already run to its end
                                // before this message is read, so nothing is cancelled, unlike SQL
                                // Server, which stops the running batch.
                                case 0x06: Reply = Tokens(W => WriteDone(W, Done, 0x20, 0, 0)); break;
                                default: throw new NotSupportedException("TDS message type 0x" + Type.ToString("X2"));
                            }
                        }
                        catch (Exception Failure)
                        {
                            Reply = Tokens(W => WriteError(W, Failure.Message, Type == 0x03));
                        }
                        Send(Stream, Reply);
                    }
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
        }

        #region Packets
        /// <summary>
        /// Reads the packets of one message up to the one marked end of message; null at end of stream.
        /// </summary>
        private static byte[] Receive(Stream Stream, out byte Type)
        {
            MemoryStream Message = new MemoryStream();
            byte[] Header = new byte[8];
            Type = 0;
            do
            {
                if (!ReadFully(Stream, Header))
                {
                    return null;
                }
                Type = Header[0];
                byte[] Data = new byte[((Header[2] << 8) | Header[3]) - 8];
                if (!ReadFully(Stream, Data))
                {
                    return null;
                }
                Message.Write(Data, 0, Data.Length);
            }
            while ((Header[1] & 0x01) == 0);
            return Message.ToArray();
        }

        private static bool ReadFully(Stream Stream, byte[] Buffer)
        {
            for (int Read = 0, Count; Read < Buffer.Length; Read += Count)
            {
                if ((Count = Stream.Read(Buffer, Read, Buffer.Length - Read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends Message as tabular-result packets of at most PacketSize bytes.
        /// </summary>
        private static void Send(Stream Stream, byte[] Message)
        {
            int Offset = 0;
            byte PacketId = 1;
            do
            {
                int Length = Math.Min(PacketSize - 8, Message.Length - Offset);
                byte[] Packet = new byte[Length + 8];
                Packet[0] = 0x04;
                Packet[1] = (byte)(Offset + Length == Message.Length ? 0x01 : 0x00);
                Packet[2] = (byte)((Length + 8) >> 8);
                Packet[3] = (byte)(Length + 8);
                Packet[6] = PacketId++;
                Buffer.BlockCopy(Message, Offset, Packet, 8, Length);
                Stream.Write(Packet, 0, Packet.Length);
                Offset += Length;
            }
            while (Offset < Message.Length);
        }
        #endregion

        #region Messages
        private static byte[] Prelogin()
        {
            // VERSION, ENCRYPTION (NOT_SUP, so no TLS starts), INSTOPT, THREADID, MARS.
            byte[][] Options = { new byte[] { 12, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            MemoryStream Message = new MemoryStream();
            int Offset = Options.Length * 5 + 1;
            for (int i = 0; i < Options.Length; i++)
            {
                Message.Write(new byte[] { (byte)i, (byte)(Offset >> 8), (byte)Offset, 0, (byte)Options[i].Length }, 0, 5);
                Offset += Options[i].Length;
            }
            Message.WriteByte(0xFF);
            foreach (byte[] Option in Options)
            {
                Message.Write(Option, 0, Option.Length);
            }
            return Message.ToArray();
        }

        /// <summary>
        /// Accepts any login: the database, collation and packet size, then LOGINACK for TDS 7.4.
        /// </summary>
        private static byte[] Login()
        {
            // Any login is accepted without checking the user or password, which SQL Server
            // verifies. The database is always reported as master, whatever the client asked for.
            return Tokens(W =>
            {
                WriteToken(W, 0xE3, B => { B.Write((byte)1); WriteBVarChar(B, "master"); WriteBVarChar(B, "master"); });
                WriteToken(W, 0xE3, B => { B.Write((byte)7); B.Write((byte)Collation.Length); B.Write(Collation); B.Write((byte)0); });
                // The packet size is always reported as 4096, whereas SQL Server grants the size
                // the client requested.
                WriteToken(W, 0xE3, B => { B.Write((byte)4); WriteBVarChar(B, PacketSize.ToString()); WriteBVarChar(B, PacketSize.ToString()); });
                WriteToken(W, 0xAD, B => { B.Write((byte)1); B.Write(new byte[] { 0x74, 0, 0, 4 }); WriteBVarChar(B, "SQLite stand-in"); B.Write(new byte[] { 12, 0, 0, 0 }); });
                WriteDone(W, Done, 0, 0, 0);
            });
        }

        private byte[] Batch(Session State, byte[] Message)
        {
            // The text follows ALL_HEADERS, whose first four bytes give its length.
            int Start = BitConverter.ToInt32(Message, 0);
            string Sql = Encoding.Unicode.GetString(Message, Start, Message.Length - Start);
            return Tokens(W => Execute(W, State, Sql, new List<SqliteParameter>(), false));
        }

        /// <summary>
        /// Runs sp_executesql: its first parameter is the statement, its second the declarations,
        /// and the others the statement's parameters.
        /// </summary>
        private byte[] Rpc(Session State, byte[] Message)
        {
            BinaryReader Reader = new BinaryReader(new MemoryStream(Message));
            Reader.ReadBytes(Reader.ReadInt32() - 4);
            ushort NameLength = Reader.ReadUInt16();
            string Procedure = NameLength == 0xFFFF ? Reader.ReadUInt16().ToString() : Encoding.Unicode.GetString(Reader.ReadBytes(NameLength * 2));
            // Only sp_executesql is run, whether named or given by its procedure id 10, and every
            // other call fails with an error. SQL Server runs any stored procedure.
            if (Procedure != "10" && !Procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Only sp_executesql can be called, not " + Procedure);
            }
            Reader.ReadUInt16();
            List<SqliteParameter> Parameters = new List<SqliteParameter>();
            while (Reader.BaseStream.Position < Reader.BaseStream.Length)
            {
                string Name = Encoding.Unicode.GetString(Reader.ReadBytes(Reader.ReadByte() * 2));
                Reader.ReadByte();
                Parameters.Add(new SqliteParameter(Name, ReadValue(Reader)));
            }
            string Sql = (string)Parameters[0].Value;
            Parameters.RemoveRange(0, Math.Min(2, Parameters.Count));
            return Tokens(W => Execute(W, State, Sql, Parameters, true));
        }
        #endregion

        #region Statements
        /// <summary>
        /// Applies the SET options around Sql and runs the rest on SQLite: under FMTONLY it gives
        /// the metadata alone, under NO_BROWSETABLE it adds the table and column information.
        /// </summary>
        private void Execute(BinaryWriter W, Session State, string Sql, List<SqliteParameter> Parameters, bool InProc)
        {
            Match Set;
            List<Match> After = new List<Match>();
            while ((Set = LeadingSet.Match(Sql)).Success)
            {
                Apply(State, Set);
                Sql = Sql.Substring(Set.Length);
            }
            while ((Set = TrailingSet.Match(Sql)).Success)
            {
                After.Insert(0, Set);
                Sql = Sql.Substring(0, Set.Index);
            }
            byte StatementDone = InProc ? DoneInProc : Done;
            try
            {
                if (Sql.Trim().Length > 0)
                {
                    // Statements go to SQLite unchanged and one at a time across all connections.
                    // T-SQL that SQLite cannot parse therefore fails, and no two statements run at
                    // once as they can on SQL Server.
                    lock (Database)
                    using (SqliteCommand Command = new SqliteCommand(Sql, Database))
                    {
                        Command.Parameters.AddRange(Parameters.ToArray());
                        using (SqliteDataReader Reader = Command.ExecuteReader(State.FmtOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default))
                        {
                            bool Results = false;
                            do
                            {
                                if (Reader.FieldCount > 0)
                                {
                                    Results = true;
                                    WriteDone(W, StatementDone, DoneMore | DoneCount, 0xC1, WriteResult(W, Reader, State.BrowseTable));
                                }
                            }
                            while (Reader.NextResult());
                            if (!Results && !State.FmtOnly)
                            {
                                WriteDone(W, StatementDone, DoneMore | DoneCount, 0, Reader.RecordsAffected);
                            }
                        }
                    }
                }
            }
            finally
            {
                foreach (Match Option in After)
                {
                    Apply(State, Option);
                }
            }
            WriteEnd(W, InProc, 0);
        }

        private static void Apply(Session State, Match Set)
        {
            bool On = Set.Groups[2].Value.Equals("ON", StringComparison.OrdinalIgnoreCase);
            // Only FMTONLY and NO_BROWSETABLE have any effect. Every other SET option at the start
            // or end of a batch is dropped, where SQL Server applies it, and a SET in the middle
            // of a batch is passed on to SQLite.
            switch (Set.Groups[1].Value.ToUpperInvariant())
            {
                case "FMTONLY": State.FmtOnly = On; break;
                case "NO_BROWSETABLE": State.BrowseTable = On; break;
            }
        }

        /// <summary>
        /// Writes COLMETADATA, in browse mode TABNAME and COLINFO, then a ROW a row; gives the row count.
        /// </summary>
        private static long WriteResult(BinaryWriter W, SqliteDataReader Reader, bool BrowseTable)
        {
            int Count = Reader.FieldCount;
            DataTable Schema = Reader.GetSchemaTable();
            TypeCode[] Types = new TypeCode[Count];
            bool[] Nullable = new bool[Count];
            List<string> Tables = new List<string>();
            W.Write((byte)0x81);
            W.Write((ushort)Count);
            for (int i = 0; i < Count; i++)
            {
                DataRow Column = Schema.Rows[i];
                string Table = Column["BaseTableName"] as string;
                if (!string.IsNullOrEmpty(Table) && !Tables.Contains(Table))
                {
                    Tables.Add(Table);
                }
                bool Identity = (bool)Column["IsAutoIncrement"];
                Types[i] = KindOf(Reader.GetFieldType(i));
                Nullable[i] = (bool)Column["AllowDBNull"];
                W.Write(0);
                W.Write((ushort)((Nullable[i] ? 0x0001 : 0) | (Identity ? 0x0010 : string.IsNullOrEmpty(Table) ? 0 : 0x0004)));
                WriteTypeInfo(W, Types[i], Nullable[i]);
                WriteBVarChar(W, Reader.GetName(i));
            }
            if (BrowseTable)
            {
                WriteToken(W, 0xA4, B => Tables.ForEach(Table => { B.Write((byte)1); B.Write((ushort)Table.Length); B.Write(Encoding.Unicode.GetBytes(Table)); }));
                WriteToken(W, 0xA5, B =>
                {
                    for (int i = 0; i < Count; i++)
                    {
                        DataRow Column = Schema.Rows[i];
                        int Table = Tables.IndexOf(Column["BaseTableName"] as string) + 1;
                        string Name = Column["BaseColumnName"] as string;
                        bool Renamed = Table > 0 && Name != Reader.GetName(i);
                        B.Write((byte)(i + 1));
                        B.Write((byte)Table);
                        B.Write((byte)((Table == 0 ? 0x04 : 0) | (true.Equals(Column["IsKey"]) ? 0x08 : 0) | (Renamed ? 0x20 : 0)));
                        if (Renamed)
                        {
                            WriteBVarChar(B, Name);
                        }
                    }
                });
            }
            long Rows = 0;
            for (; Reader.Read(); Rows++)
            {
                W.Write((byte)0xD1);
                for (int i = 0; i < Count; i++)
                {
                    WriteValue(W, Types[i], Nullable[i], Reader.GetValue(i));
                }
            }
            return Rows;
        }
        #endregion

        #region Types
        /// <summary>
        /// The TDS type a column is sent as: int, bigint, bit, float, datetime, else nvarchar(4000).
        /// </summary>
        private static TypeCode KindOf(Type ColumnType)
        {
            switch (Type.GetTypeCode(ColumnType))
            {
                case TypeCode.Byte: case TypeCode.Int16: case TypeCode.Int32: return TypeCode.Int32;
                // Decimal and real columns are sent as float, whereas SQL Server keeps decimal's
                // exact precision and real's own type. Any type not listed here, such as binary,
                // is sent as text.
                case TypeCode.Single: case TypeCode.Decimal: case TypeCode.Double: return TypeCode.Double;
                case TypeCode.Int64: return TypeCode.Int64;
                case TypeCode.Boolean: return TypeCode.Boolean;
                case TypeCode.DateTime: return TypeCode.DateTime;
                default: return TypeCode.String;
            }
        }

        /// <summary>
        /// A NOT NULL column goes as the fixed-length type (INT4, INT8, BIT, FLT8, DATETIME), a
        /// nullable one as its nullable variant with the length, and text as nvarchar(4000).
        /// </summary>
        private static void WriteTypeInfo(BinaryWriter W, TypeCode Kind, bool Nullable)
        {
            switch (Kind)
            {
                case TypeCode.Int32: W.Write(Nullable ? new byte[] { 0x26, 4 } : new byte[] { 0x38 }); break;
                case TypeCode.Int64: W.Write(Nullable ? new byte[] { 0x26, 8 } : new byte[] { 0x7F }); break;
                case TypeCode.Boolean: W.Write(Nullable ? new byte[] { 0x68, 1 } : new byte[] { 0x32 }); break;
                case TypeCode.Double: W.Write(Nullable ? new byte[] { 0x6D, 8 } : new byte[] { 0x3E }); break;
                case TypeCode.DateTime: W.Write(Nullable ? new byte[] { 0x6F, 8 } : new byte[] { 0x3D }); break;
                default: W.Write((byte)0xE7); W.Write((ushort)8000); W.Write(Collation); break;
            }
        }

        private static void WriteValue(BinaryWriter W, TypeCode Kind, bool Nullable, object Value)
        {
            if (Kind == TypeCode.String)
            {
                byte[] Text = Value == DBNull.Value ? null : Encoding.Unicode.GetBytes(Convert.ToString(Value, CultureInfo.InvariantCulture));
                if (Text != null && Text.Length > 8000)
                {
                    // Text longer than 4000 characters fails the statement, whereas SQL Server
                    // returns such values from nvarchar(max) columns.
                    throw new NotSupportedException("Text over 4000 characters is not sent");
                }
                W.Write(Text == null ? ushort.MaxValue : (ushort)Text.Length);
                W.Write(Text ?? new byte[0]);
                return;
            }
            if (Nullable)
            {
                W.Write((byte)(Value == DBNull.Value ? 0 : Kind == TypeCode.Int32 ? 4 : Kind == TypeCode.Boolean ? 1 : 8));
            }
            if (Value == DBNull.Value)
            {
                return;
            }
            switch (Kind)
            {
                case TypeCode.Int32: W.Write(Convert.ToInt32(Value)); break;
                case TypeCode.Int64: W.Write(Convert.ToInt64(Value)); break;
                case TypeCode.Boolean: W.Write(Convert.ToBoolean(Value)); break;
                case TypeCode.Double: W.Write(Convert.ToDouble(Value)); break;
                default:
                    DateTime Time = Convert.ToDateTime(Value);
                    W.Write((Time.Date - Epoch).Days);
                    W.Write((uint)(Time.TimeOfDay.Ticks * 3 / 100000));
                    break;
            }
        }

        /// <summary>
        /// Reads one RPC parameter value after its TYPE_INFO: int, bigint, bit, float, datetime or nvarchar.
        /// </summary>
        private static object ReadValue(BinaryReader Reader)
        {
            byte Type = Reader.ReadByte();
            if (Type == 0xE7 || Type == 0xEF)
            {
                ushort Max = Reader.ReadUInt16();
                Reader.ReadBytes(Collation.Length);
                if (Max != 0xFFFF)
                {
                    ushort Length = Reader.ReadUInt16();
                    return Length == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(Reader.ReadBytes(Length));
                }
                if (Reader.ReadUInt64() == ulong.MaxValue)
                {
                    return DBNull.Value;
                }
                MemoryStream Text = new MemoryStream();
                for (int Chunk; (Chunk = Reader.ReadInt32()) != 0; )
                {
                    Text.Write(Reader.ReadBytes(Chunk), 0, Chunk);
                }
                return Encoding.Unicode.GetString(Text.ToArray());
            }
            if (Type != 0x26 && Type != 0x68 && Type != 0x6D && Type != 0x6F)
            {
                // Any other parameter type, such as decimal or varbinary, is refused here, though
                // SQL Server accepts it.
                throw new NotSupportedException("TDS parameter type 0x" + Type.ToString("X2"));
            }
            Reader.ReadByte();
            byte[] Data = Reader.ReadBytes(Reader.ReadByte());
            if (Data.Length == 0)
            {
                return DBNull.Value;
            }
            switch (Type)
            {
                case 0x68: return Data[0] != 0;
                case 0x6D: return Data.Length == 4 ? BitConverter.ToSingle(Data, 0) : BitConverter.ToDouble(Data, 0);
                case 0x6F:
                    return Data.Length == 4
                        ? Epoch.AddDays(BitConverter.ToUInt16(Data, 0)).AddMinutes(BitConverter.ToUInt16(Data, 2))
                        : Epoch.AddDays(BitConverter.ToInt32(Data, 0)).AddTicks(BitConverter.ToUInt32(Data, 4) * 100000L / 3);
                default:
                    switch (Data.Length)
                    {
                        case 1: return Data[0];
                        case 2: return BitConverter.ToInt16(Data, 0);
                        case 4: return BitConverter.ToInt32(Data, 0);
                        default: return BitConverter.ToInt64(Data, 0);
                    }
            }
        }
        #endregion

        #region Tokens
        private static byte[] Tokens(Action<BinaryWriter> Write)
        {
            MemoryStream Message = new MemoryStream();
            Write(new BinaryWriter(Message));
            return Message.ToArray();
        }

        /// <summary>
        /// Writes a token whose body is prefixed with its length in two bytes.
        /// </summary>
        private static void WriteToken(BinaryWriter W, byte Token, Action<BinaryWriter> Body)
        {
            byte[] Data = Tokens(Body);
            W.Write(Token);
            W.Write((ushort)Data.Length);
            W.Write(Data);
        }

        private static void WriteBVarChar(BinaryWriter W, string Text)
        {
            W.Write((byte)Text.Length);
            W.Write(Encoding.Unicode.GetBytes(Text));
        }

        private static void WriteDone(BinaryWriter W, byte Token, int Status, int Command, long Count)
        {
            W.Write(Token);
            W.Write((ushort)Status);
            W.Write((ushort)Command);
            W.Write(Count);
        }

        /// <summary>
        /// Ends a batch with DONE, or an RPC with its return status and DONEPROC.
        /// </summary>
        private static void WriteEnd(BinaryWriter W, bool InProc, int Status)
        {
            if (InProc)
            {
                W.Write((byte)0x79);
                W.Write(Status == 0 ? 0 : 1);
            }
            WriteDone(W, InProc ? DoneProc : Done, Status, 0, 0);
        }

        /// <summary>
        /// Writes an ERROR token of class 16, which SqlClient raises as SqlException, and the end.
        /// </summary>
        private static void WriteError(BinaryWriter W, string Message, bool InProc)
        {
            WriteToken(W, 0xAA, B =>
            {
                // Every error here carries number 50000, state 1, class 16 and the SQLite message.
                // SQL Server sends the actual number, state and severity of the error.
                B.Write(50000);
                B.Write((byte)1);
                B.Write((byte)16);
                B.Write((ushort)Message.Length);
                B.Write(Encoding.Unicode.GetBytes(Message));
                WriteBVarChar(B, "SQLite");
                WriteBVarChar(B, "");
                B.Write(1);
            });
            WriteEnd(W, InProc, DoneError);
        }
        #endregion
    }
}
