/*
 * Wraps a single SqlConnection per instance for running SQL Server statements, queries and stored
 * procedures. A caller opens the connection with one of the Open methods. ExecuteQueries and
 * CloseConnection then work on that stored connection, while the two reader methods use whichever
 * connection is passed in. Every command gets the instance's timeout: 30 seconds by default, or
 * 120 after OpenConnectionSetTimeOut.
 */
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class SQLConnectionClass
    {
        SqlConnection SQLConnect;
        // The seconds each command of this instance may run; OpenConnectionSetTimeOut raises it.
        int iCommandTimeout = 30;
        public SqlConnection OpenConnection(string ConnectionString)
        {
            SQLConnect = new SqlConnection(ConnectionString);
            SQLConnect.Open();
            return SQLConnect;
        }
        /// <summary>
        /// The 120-second timeout applies only to commands created after this call and stays in
        /// effect for later calls on this instance.
        /// </summary>
        public SqlConnection OpenConnectionSetTimeOut(string ConnectionString)
        {
            SQLConnect = new SqlConnection(ConnectionString);
            SQLConnect.Open();
            iCommandTimeout = 120; // seconds
            return SQLConnect;

        }


        /// <summary>
        /// Closes SQLConnect, the connection from the most recent Open call, rather than the
        /// argument.
        /// </summary>
        public void CloseConnection(SqlConnection sQLConnection)
        {
            SQLConnect.Close();
        }

        /// <summary>
        /// Needs an Open call first, because the command runs on SQLConnect.
        /// </summary>
        public void ExecuteQueries(string Query_)
        {
            SqlCommand SqlCommand = new SqlCommand(Query_, SQLConnect);
            SqlCommand.CommandTimeout = iCommandTimeout;
            SqlCommand.ExecuteNonQuery();
        }

        public DataSet SQLDataReader(string Query_, SqlConnection SQLConnect)
        {
            SqlDataAdapter SqlDataAdapter = new SqlDataAdapter(new SqlCommand(Query_, SQLConnect) { CommandTimeout = iCommandTimeout });
            DataSet DS = new DataSet();
            SqlDataAdapter.Fill(DS);
            return DS;
        }

        /// <summary>
        /// Calls the procedure by name with no parameters and returns every result set it produces
        /// as tables in the DataSet.
        /// </summary>
        public DataSet SQLDataReaderStoredProc(string StoredProc, SqlConnection SQLConnect)
        {

            SqlCommand command = new SqlCommand(StoredProc, SQLConnect);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = iCommandTimeout;

            // create data adapter
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = command;
            // this will query your database and return the result to your dataset
            DataSet DS = new DataSet();
            da.Fill(DS);

            return DS;
        }


    }
}
