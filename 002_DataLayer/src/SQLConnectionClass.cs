using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class SQLConnectionClass
    {
        SqlConnection SQLConnect;
        /// <summary>
        /// Each call replaces SQLConnect, which ExecuteQueries and CloseConnection use, so a
        /// connection must be opened before either of them is called.
        /// </summary>
        public SqlConnection OpenConnection(string ConnectionString)
        {
            SQLConnect = new SqlConnection(ConnectionString);
            SQLConnect.Open();
            return SQLConnect;
        }
        public SqlConnection OpenConnectionSetTimeOut(string ConnectionString)
        {
            SQLConnect = new SqlConnection(ConnectionString);
            SQLConnect.Open();
            SqlCommand command = new SqlCommand("", SQLConnect);
            command.CommandTimeout = 120; // seconds
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = "SP_CWP_TRIALBALANCE_BALANCESHEET";
            return SQLConnect;

        }


        public void CloseConnection(SqlConnection sQLConnection)
        {
            SQLConnect.Close();
        }

        /// <summary>
        /// Runs on the connection this instance opened most recently and returns no rows.
        /// </summary>
        public void ExecuteQueries(string Query_)
        {
            SqlCommand SqlCommand = new SqlCommand(Query_, SQLConnect);
            SqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Uses the connection passed in, not the stored one. Fill opens a closed connection and
        /// closes it again afterwards.
        /// </summary>
        public DataSet SQLDataReader(string Query_, SqlConnection SQLConnect)
        {
            SqlDataAdapter SqlDataAdapter = new SqlDataAdapter(new SqlCommand(Query_, SQLConnect));
            DataSet DS = new DataSet();
            SqlDataAdapter.Fill(DS);
            return DS;
        }

        /// <summary>
        /// StoredProc is only the procedure name. No parameters are added, so the procedure must
        /// need none.
        /// </summary>
        public DataSet SQLDataReaderStoredProc(string StoredProc, SqlConnection SQLConnect)
        {

            SqlCommand command = new SqlCommand(StoredProc, SQLConnect);
            command.CommandType = CommandType.StoredProcedure;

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
