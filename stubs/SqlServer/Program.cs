// Stand-in for SQL Server (no SQL Server and no served package can do its work here): a small TDS
// listener on 127.0.0.1:<port> that Mono's System.Data.SqlClient talks to. It hands what it is
// sent on to PostgreSQL through Npgsql: a login is checked by opening a PostgreSQL connection with
// that user (case-insensitive, as SQL Server logins are), password and database ("master" is the
// default database given on the command line); a SQL batch runs as it is, or as a procedure call
// when it is just a name; an RPC runs the PostgreSQL function of the same name, and sp_executesql on
// master..sysdatabases lists PostgreSQL's databases. A function returning refcursors gives one
// result set each. Results keep their column names and types (nvarchar, int, smallint, bigint,
// float, decimal, datetime, bit). No encryption, no MARS, no parameters other than nvarchar.
// Usage: mono SqlServer.exe <port> <PostgreSQL connection string without database> <default database>
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace SqlServer
{
    public class Program
    {
        internal static string sPostgres;
        internal static string sDefaultDatabase;

        public static void Main(string[] args)
        {
            sPostgres = args[1];
            sDefaultDatabase = args[2];
            TcpListener oListener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            oListener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                TcpClient oClient = oListener.AcceptTcpClient();
                new Thread(() => new Session(oClient.GetStream()).Run()) { IsBackground = true }.Start();
            }
        }
    }

    internal class Session
    {
        private static readonly byte[] aCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly NetworkStream oStream;
        private NpgsqlConnection oDb;

        public Session(NetworkStream stream)
        {
            oStream = stream;
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte bType;
                    byte[] aMessage = Read(out bType);
                    if (aMessage == null) break;
                    // Only these four message types are answered; others, such as an attention
                    // signal (0x06) or a transaction manager request (0x0E), are read and dropped
                    // without reply, while SQL Server answers both.
                    switch (bType)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login(aMessage)) return; break;
                        case 0x01: Batch(aMessage); break;
                        case 0x03: Rpc(aMessage); break;
                    }
                }
            }
            catch (IOException) { }
            finally
            {
                oDb?.Dispose();
                oStream.Dispose();
            }
        }

        // ---- packets ----

        private byte[] Read(out byte bType)
        {
            MemoryStream oMessage = new MemoryStream();
            bType = 0;
            while (true)
            {
                byte[] aHeader = ReadExactly(8);
                if (aHeader == null) return null;
                bType = aHeader[0];
                byte[] aBody = ReadExactly(((aHeader[2] << 8) | aHeader[3]) - 8);
                oMessage.Write(aBody, 0, aBody.Length);
                if ((aHeader[1] & 0x01) != 0) return oMessage.ToArray();
            }
        }

        private byte[] ReadExactly(int iCount)
        {
            byte[] a = new byte[iCount];
            for (int i = 0; i < iCount;)
            {
                int n = oStream.Read(a, i, iCount - i);
                if (n <= 0) return null;
                i += n;
            }
            return a;
        }

        private void Send(byte[] aMessage)
        {
            byte bPacket = 1;
            for (int i = 0; i == 0 || i < aMessage.Length; i += 4088)
            {
                int n = Math.Min(4088, aMessage.Length - i);
                bool bLast = i + n >= aMessage.Length;
                byte[] aPacket = new byte[n + 8];
                aPacket[0] = 0x04;
                aPacket[1] = (byte)(bLast ? 1 : 0);
                aPacket[2] = (byte)((n + 8) >> 8);
                aPacket[3] = (byte)(n + 8);
                aPacket[6] = bPacket++;
                Array.Copy(aMessage, i, aPacket, 8, n);
                oStream.Write(aPacket, 0, aPacket.Length);
                if (bLast) break;
            }
        }

        // ---- tokens ----

        private static byte[] BVarChar(string s)
        {
            return new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
        }

        private static byte[] UsVarChar(string s)
        {
            return BitConverter.GetBytes((ushort)s.Length).Concat(Encoding.Unicode.GetBytes(s)).ToArray();
        }

        private static byte[] Token(byte bToken, byte[] aBody)
        {
            return new[] { bToken }.Concat(BitConverter.GetBytes((ushort)aBody.Length)).Concat(aBody).ToArray();
        }

        private static byte[] Done(byte bToken, ushort iStatus, long iRows)
        {
            return new[] { bToken }.Concat(BitConverter.GetBytes(iStatus)).Concat(new byte[2]).Concat(BitConverter.GetBytes(iRows)).ToArray();
        }

        private static byte[] Error(int iNumber, byte bClass, string sMessage)
        {
            return Token(0xAA, BitConverter.GetBytes(iNumber).Concat(new byte[] { 1, bClass }).Concat(UsVarChar(sMessage))
                .Concat(BVarChar("stand-in")).Concat(BVarChar("")).Concat(BitConverter.GetBytes(1)).ToArray());
        }

        // ---- login ----

        private void PreLogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then the data.
            byte[][] aOptions = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            MemoryStream oHead = new MemoryStream(), oData = new MemoryStream();
            int iOffset = aOptions.Length * 5 + 1;
            for (int i = 0; i < aOptions.Length; i++)
            {
                oHead.Write(new[] { (byte)i, (byte)((iOffset + oData.Length) >> 8), (byte)(iOffset + oData.Length), (byte)0, (byte)aOptions[i].Length }, 0, 5);
                oData.Write(aOptions[i], 0, aOptions[i].Length);
            }
            oHead.WriteByte(0xFF);
            Send(oHead.ToArray().Concat(oData.ToArray()).ToArray());
        }

        private static string LoginString(byte[] a, int iAt, bool bPassword = false)
        {
            int iOffset = BitConverter.ToUInt16(a, iAt), iLength = BitConverter.ToUInt16(a, iAt + 2) * 2;
            byte[] aText = a.Skip(iOffset).Take(iLength).ToArray();
            if (bPassword)
            {
                aText = aText.Select(b => (byte)(b ^ 0xA5)).Select(b => (byte)((b << 4) | (b >> 4))).ToArray();
            }
            return Encoding.Unicode.GetString(aText);
        }

        private bool Login(byte[] a)
        {
            uint iVersion = BitConverter.ToUInt32(a, 4);
            string sUser = LoginString(a, 40).ToLowerInvariant(), sPassword = LoginString(a, 44, true), sDatabase = LoginString(a, 68);
            if (sDatabase == "" || sDatabase.Equals("master", StringComparison.OrdinalIgnoreCase)) sDatabase = Program.sDefaultDatabase;
            try
            {
                NpgsqlConnectionStringBuilder oBuilder = new NpgsqlConnectionStringBuilder(Program.sPostgres) { Username = sUser, Password = sPassword, Database = sDatabase };
                oDb = new NpgsqlConnection(oBuilder.ConnectionString);
                oDb.Open();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Send(Error(18456, 14, "Login failed for user '" + sUser + "'.").Concat(Done(0xFD, 0x02, 0)).ToArray());
                return false;
            }
            byte[] aVersion = BitConverter.GetBytes(iVersion).Reverse().ToArray();
            Send(Token(0xE3, new byte[] { 1 }.Concat(BVarChar(sDatabase)).Concat(BVarChar("master")).ToArray())
                .Concat(Token(0xE3, new byte[] { 7, 5 }.Concat(aCollation).Concat(new byte[] { 0 }).ToArray()))
                .Concat(Token(0xE3, new byte[] { 4 }.Concat(BVarChar("4096")).Concat(BVarChar("4096")).ToArray()))
                .Concat(Token(0xAD, new byte[] { 1 }.Concat(aVersion).Concat(BVarChar("Microsoft SQL Server")).Concat(new byte[] { 11, 0, 0, 0 }).ToArray()))
                .Concat(Done(0xFD, 0, 0)).ToArray());
            return true;
        }

        // ---- requests ----

        private static int SkipHeaders(byte[] a)
        {
            return BitConverter.ToInt32(a, 0);
        }

        private void Batch(byte[] a)
        {
            string sSql = Encoding.Unicode.GetString(a, SkipHeaders(a), a.Length - SkipHeaders(a)).Trim();
            Match oName = Regex.Match(sSql, @"^(?:EXEC(?:UTE)?\s+)?([A-Za-z_][A-Za-z0-9_.\[\]]*)$", RegexOptions.IgnoreCase);
            // The text reaches PostgreSQL unchanged, so it must be PostgreSQL SQL. T-SQL such as
            // TOP or bracketed names fails there and comes back as error 50000.
            Run(oName.Success ? Function(oName.Groups[1].Value) : new NpgsqlCommand(sSql), false);
        }

        private static NpgsqlCommand Function(string sName)
        {
            sName = sName.Replace("[", "").Replace("]", "").Split('.').Last().ToLowerInvariant();
            return new NpgsqlCommand("SELECT * FROM " + sName + "()");
        }

        private void Rpc(byte[] a)
        {
            int i = SkipHeaders(a);
            ushort iNameLength = BitConverter.ToUInt16(a, i);
            string sName;
            if (iNameLength == 0xFFFF)
            {
                sName = BitConverter.ToUInt16(a, i + 2) == 10 ? "sp_executesql" : "";
                i += 4;
            }
            else
            {
                sName = Encoding.Unicode.GetString(a, i + 2, iNameLength * 2);
                i += 2 + iNameLength * 2;
            }
            i += 2;
            List<KeyValuePair<string, object>> aParams = new List<KeyValuePair<string, object>>();
            while (i < a.Length)
            {
                string sParam = Encoding.Unicode.GetString(a, i + 1, a[i] * 2);
                i += 1 + a[i] * 2 + 1;
                aParams.Add(new KeyValuePair<string, object>(sParam, ReadValue(a, ref i)));
            }
            if (sName.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sStmt = (string)aParams[0].Value;
                if (!sStmt.Contains("sysdatabases"))
                {
                    Send(Error(2812, 16, "The stand-in runs sp_executesql only for master..sysdatabases.").Concat(Done(0xFE, 0x02, 0)).ToArray());
                    return;
                }
                // The statement text is only checked for sysdatabases and never run, and only the
                // @Name parameter is used. The dbid column numbers the databases 1, 2, 3 in oid
                // order, and create_date is always null, unlike the real ids and dates SQL Server
                // returns.
                NpgsqlCommand oCommand = new NpgsqlCommand("SELECT datname::varchar AS database_name, (row_number() OVER (ORDER BY oid))::smallint AS dbid, NULL::timestamp AS create_date " +
                    "FROM pg_database WHERE NOT datistemplate AND (datname = @Name OR @Name IS NULL) ORDER BY oid");
                object oValue = aParams.Where(p => p.Key == "@Name").Select(p => p.Value).FirstOrDefault();
                oCommand.Parameters.AddWithValue("Name", NpgsqlTypes.NpgsqlDbType.Varchar, oValue ?? DBNull.Value);
                Run(oCommand, true);
            }
            else
            {
                // For any procedure but sp_executesql, the parameters read above are dropped and
                // the function runs with no arguments, whereas SQL Server passes each parameter to
                // the procedure.
                Run(Function(sName), true);
            }
        }

        /// <summary>Reads one RPC parameter's TYPE_INFO and value: nvarchar or nchar (also PLP).</summary>
        private static object ReadValue(byte[] a, ref int i)
        {
            byte bType = a[i++];
            if (bType != 0xE7 && bType != 0xEF)
            {
                // This exception escapes the session's loop, which ends the session, where SQL
                // Server would send back an error reply.
                throw new NotSupportedException("parameter type " + bType);
            }
            Encoding oEncoding = Encoding.Unicode;
            ushort iMax = BitConverter.ToUInt16(a, i);
            i += 2 + 5;
            if (iMax != 0xFFFF)
            {
                ushort iLength = BitConverter.ToUInt16(a, i);
                i += 2;
                if (iLength == 0xFFFF) return null;
                i += iLength;
                return oEncoding.GetString(a, i - iLength, iLength);
            }
            ulong iTotal = BitConverter.ToUInt64(a, i);
            i += 8;
            if (iTotal == ulong.MaxValue) return null;
            MemoryStream oValue = new MemoryStream();
            for (int iChunk = BitConverter.ToInt32(a, i); iChunk != 0; iChunk = BitConverter.ToInt32(a, i))
            {
                oValue.Write(a, i + 4, iChunk);
                i += 4 + iChunk;
            }
            i += 4;
            return oEncoding.GetString(oValue.ToArray());
        }

        // ---- results ----

        private void Run(NpgsqlCommand oCommand, bool bProc)
        {
            MemoryStream oOut = new MemoryStream();
            // Each request runs in one PostgreSQL transaction, so an error undoes every statement
            // of the batch. SQL Server in autocommit mode keeps the statements that succeeded
            // before the failing one.
            NpgsqlTransaction oTransaction = oDb.BeginTransaction();
            try
            {
                oCommand.Connection = oDb;
                oCommand.Transaction = oTransaction;
                List<DataTable> aTables = new List<DataTable>();
                int iAffected;
                using (NpgsqlDataReader oReader = oCommand.ExecuteReader())
                {
                    do
                    {
                        DataTable oTable = new DataTable();
                        for (int c = 0; c < oReader.FieldCount; c++) oTable.Columns.Add(oReader.GetName(c), oReader.GetFieldType(c)).Caption = oReader.GetDataTypeName(c);
                        while (oReader.Read())
                        {
                            object[] aRow = new object[oReader.FieldCount];
                            oReader.GetValues(aRow);
                            oTable.Rows.Add(aRow);
                        }
                        if (oReader.FieldCount > 0) aTables.Add(oTable);
                    } while (oReader.NextResult());
                    iAffected = oReader.RecordsAffected;
                }
                // A function that returns refcursors gives one result set for each cursor.
                if (aTables.Count == 1 && aTables[0].Columns.Count == 1 && aTables[0].Columns[0].Caption == "refcursor")
                {
                    List<string> aCursors = aTables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList();
                    aTables.Clear();
                    foreach (string sCursor in aCursors)
                    {
                        using (NpgsqlCommand oFetch = new NpgsqlCommand("FETCH ALL FROM \"" + sCursor.Replace("\"", "\"\"") + "\"", oDb, oTransaction))
                        using (NpgsqlDataAdapter oAdapter = new NpgsqlDataAdapter(oFetch))
                        {
                            DataTable oTable = new DataTable();
                            oAdapter.Fill(oTable);
                            aTables.Add(oTable);
                        }
                    }
                }
                oTransaction.Commit();
                for (int t = 0; t < aTables.Count; t++)
                {
                    WriteTable(oOut, aTables[t]);
                    byte[] aDone = bProc ? Done(0xFF, 0x11, aTables[t].Rows.Count) : Done(0xFD, (ushort)(t < aTables.Count - 1 ? 0x11 : 0x10), aTables[t].Rows.Count);
                    oOut.Write(aDone, 0, aDone.Length);
                }
                // Every procedure reports return status 0 and no output parameters, where SQL
                // Server sends the procedure's own RETURN value.
                byte[] aEnd = bProc ? new byte[] { 0x79, 0, 0, 0, 0 }.Concat(Done(0xFE, 0, 0)).ToArray()
                    : aTables.Count == 0 ? Done(0xFD, (ushort)(iAffected >= 0 ? 0x10 : 0), Math.Max(iAffected, 0)) : new byte[0];
                oOut.Write(aEnd, 0, aEnd.Length);
            }
            catch (PostgresException ex)
            {
                oTransaction.Rollback();
                oOut.SetLength(0);
                // Every PostgreSQL error comes back as number 50000, severity 16, rather than SQL
                // Server's number for that kind of error. Exceptions other than PostgresException
                // are not caught here.
                byte[] aError = Error(50000, 16, ex.MessageText).Concat(Done(bProc ? (byte)0xFE : (byte)0xFD, 0x02, 0)).ToArray();
                oOut.Write(aError, 0, aError.Length);
            }
            Send(oOut.ToArray());
        }

        private static readonly DateTime dBase = new DateTime(1900, 1, 1);

        private static void WriteTable(MemoryStream oOut, DataTable oTable)
        {
            int iColumns = oTable.Columns.Count;
            byte[] aScale = new byte[iColumns];
            MemoryStream oMeta = new MemoryStream();
            oMeta.WriteByte(0x81);
            oMeta.Write(BitConverter.GetBytes((ushort)iColumns), 0, 2);
            for (int c = 0; c < iColumns; c++)
            {
                Type oType = oTable.Columns[c].DataType;
                byte[] aInfo;
                if (oType == typeof(int)) aInfo = new byte[] { 0x26, 4 };
                else if (oType == typeof(short)) aInfo = new byte[] { 0x26, 2 };
                else if (oType == typeof(long)) aInfo = new byte[] { 0x26, 8 };
                else if (oType == typeof(double) || oType == typeof(float)) aInfo = new byte[] { 0x6D, 8 };
                else if (oType == typeof(DateTime)) aInfo = new byte[] { 0x6F, 8 };
                else if (oType == typeof(bool)) aInfo = new byte[] { 0x68, 1 };
                else if (oType == typeof(decimal))
                {
                    // Precision is always 38, and the scale is the largest any row holds. For a
                    // column holding 1.5 and 2.25, the scale is 2 and 1.5 goes out as 150. SQL
                    // Server sends the column's declared precision and scale instead.
                    aScale[c] = (byte)oTable.Rows.Cast<DataRow>().Where(r => r[c] != DBNull.Value).Select(r => (decimal.GetBits((decimal)r[c])[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
                    aInfo = new byte[] { 0x6A, 17, 38, aScale[c] };
                }
                else aInfo = new byte[] { 0xE7, 0x40, 0x1F }.Concat(aCollation).ToArray();
                // Every column is flagged nullable, and any type not matched above, text included,
                // goes out as nvarchar with an 8000-byte limit. SQL Server reports each column's
                // real nullability and type.
                byte[] aColumn = new byte[4].Concat(new byte[] { 1, 0 }).Concat(aInfo).Concat(BVarChar(oTable.Columns[c].ColumnName)).ToArray();
                oMeta.Write(aColumn, 0, aColumn.Length);
            }
            oMeta.WriteTo(oOut);
            foreach (DataRow oRow in oTable.Rows)
            {
                oOut.WriteByte(0xD1);
                for (int c = 0; c < iColumns; c++)
                {
                    byte[] aValue = Value(oRow[c], oTable.Columns[c].DataType, aScale[c]);
                    oOut.Write(aValue, 0, aValue.Length);
                }
            }
        }

        private static byte[] Value(object oValue, Type oType, byte bScale)
        {
            bool bNull = oValue == DBNull.Value;
            if (oType == typeof(int) || oType == typeof(short) || oType == typeof(long))
            {
                if (bNull) return new byte[] { 0 };
                byte[] a = oType == typeof(int) ? BitConverter.GetBytes((int)oValue) : oType == typeof(short) ? BitConverter.GetBytes((short)oValue) : BitConverter.GetBytes((long)oValue);
                return new[] { (byte)a.Length }.Concat(a).ToArray();
            }
            if (oType == typeof(double) || oType == typeof(float))
            {
                return bNull ? new byte[] { 0 } : new byte[] { 8 }.Concat(BitConverter.GetBytes(Convert.ToDouble(oValue))).ToArray();
            }
            if (oType == typeof(DateTime))
            {
                if (bNull) return new byte[] { 0 };
                DateTime d = (DateTime)oValue;
                return new byte[] { 8 }.Concat(BitConverter.GetBytes((d.Date - dBase).Days)).Concat(BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3))).ToArray();
            }
            if (oType == typeof(bool))
            {
                return bNull ? new byte[] { 0 } : new byte[] { 1, (byte)((bool)oValue ? 1 : 0) };
            }
            if (oType == typeof(decimal))
            {
                if (bNull) return new byte[] { 0 };
                decimal d = (decimal)oValue;
                decimal dScaled = decimal.Truncate(Math.Abs(d) * (decimal)Math.Pow(10, bScale));
                int[] aBits = decimal.GetBits(dScaled);
                return new byte[] { 17, (byte)(d < 0 ? 0 : 1) }.Concat(aBits.Take(3).SelectMany(BitConverter.GetBytes)).Concat(new byte[4]).ToArray();
            }
            if (bNull) return new byte[] { 0xFF, 0xFF };
            byte[] aText = Encoding.Unicode.GetBytes(Convert.ToString(oValue));
            return BitConverter.GetBytes((ushort)aText.Length).Concat(aText).ToArray();
        }
    }
}
