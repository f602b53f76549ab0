/*
 * Runs Oracle statements and queries through connections that callers open and close.
 * OpenConnection returns an open connection that can be passed to OraDataReader and then to
 * CloseConnection. ExecuteQueries instead opens its own connection and keeps it in the public
 * OraConnection field.
 */
using Oracle.ManagedDataAccess.Client;
using System.Data;

namespace DataLayer
{
    public class ConnectionClass
    {
        public OracleConnection OraConnection;
        /// <summary>
        /// Opens the connection before returning it, so a bad connection string or unreachable
        /// server throws here.
        /// </summary>
        public OracleConnection OpenConnection(string ConnectionString)
        {
            OracleConnection OraConnect = new OracleConnection(ConnectionString);
            OraConnect.Open();
            return OraConnect;
        }

        public string CloseConnection(OracleConnection OraConnection)
        {
            OraConnection.Close();
            return "Closed";
        }
        /// <summary>
        /// Each call replaces OraConnection with a newly opened connection, which is still open
        /// when this method returns.
        /// </summary>
        public void ExecuteQueries(string Query_, string connectionString)
        {
            OraConnection = new OracleConnection(connectionString);

            OraConnection.Open();
            OracleCommand OraCommand = new OracleCommand(Query_, OraConnection);
            OraCommand.ExecuteNonQuery();
        }

        public DataSet OraDataReader(string Query_, OracleConnection OraConnection)
        {
            OracleDataAdapter OraDataAdapter = new OracleDataAdapter(Query_, OraConnection);
            DataSet DS = new DataSet();
            // Fill runs Query_ and adds one table to DS for each result set.
            OraDataAdapter.Fill(DS);
            return DS;
        }
    }
}
