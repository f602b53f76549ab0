// Stand-in for Oracle.ManagedDataAccess.Client (no Oracle driver for net48 or Oracle server here).
// OracleConnection, OracleCommand and OracleDataAdapter hand every call on to PostgreSQL through
// Npgsql, so the connection string is a PostgreSQL one. Only the members DataLayer calls are here.
using System.Data;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection
    {
        internal readonly NpgsqlConnection Inner;

        public OracleConnection(string connectionString)
        {
            Inner = new NpgsqlConnection(connectionString);
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }
    }

    public class OracleCommand
    {
        private readonly OracleConnection oConnection;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            oConnection = connection;
        }

        public string CommandText { get; set; }

        public int ExecuteNonQuery()
        {
            using (NpgsqlCommand oCmd = new NpgsqlCommand(CommandText, oConnection.Inner))
            {
                return oCmd.ExecuteNonQuery();
            }
        }
    }

    public class OracleDataAdapter
    {
        private readonly string sQuery;
        private readonly OracleConnection oConnection;

        public OracleDataAdapter(string selectCommandText, OracleConnection connection)
        {
            sQuery = selectCommandText;
            oConnection = connection;
        }

        public int Fill(DataSet dataSet)
        {
            using (NpgsqlDataAdapter oAdapter = new NpgsqlDataAdapter(sQuery, oConnection.Inner))
            {
                return oAdapter.Fill(dataSet);
            }
        }
    }
}
