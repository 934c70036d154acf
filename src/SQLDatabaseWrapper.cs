using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DatabaseWrapper
{
    /// <summary>
    /// Runs stored procedures on the server that the connection string names.
    /// </summary>
    public class SQLDatabaseWrapper
    {
        private string _connectionString;

        public SQLDatabaseWrapper(string connectionString)
        {
            _connectionString = connectionString;
        }

        #region Methods

        /// <summary>
        /// Runs the named procedure with the given parameters and returns every result set it
        /// gives; errors are left to the caller.
        /// </summary>
        public DataSet ExecuteStoredProcedure(string procedureName, Dictionary<string, object> parameters)
        {
            DataSet dsResults = new DataSet();

            using (SqlConnection sqlConn = new SqlConnection(_connectionString))
            using (SqlCommand sqlCmd = new SqlCommand(procedureName, sqlConn))
            using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd))
            {
                sqlCmd.CommandType = CommandType.StoredProcedure;

                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    sqlCmd.Parameters.AddWithValue(parameter.Key, parameter.Value);
                }

                adapter.Fill(dsResults);
            }

            return dsResults;
        }

        #endregion Methods
    }
}
