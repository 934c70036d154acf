using System;
using System.Data.SqlClient;

namespace FileTransferImport
{
    /// <summary>
    /// Logs caught exceptions to the ApplicationErrorLog table of the database that the connection
    /// string names. Every caller is already inside a catch, so no member lets an exception out:
    /// where the database can't be reached, the error is not logged.
    /// </summary>
    public class ErrorController
    {
        private string _connectionString;

        public ErrorController(string connectionString)
        {
            _connectionString = connectionString;
        }

        #region Methods

        public bool CheckIfApplicationLogTableExists()
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(_connectionString))
                using (SqlCommand sqlCmd = new SqlCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @table", sqlConn))
                {
                    sqlCmd.Parameters.AddWithValue("@schema", "dbo");
                    sqlCmd.Parameters.AddWithValue("@table", "ApplicationErrorLog");
                    sqlConn.Open();
                    return Convert.ToInt32(sqlCmd.ExecuteScalar()) > 0;
                }
            }
            catch
            {
                return false;
            }
        }

        public void CreateErrorLogTable()
        {
            Execute("CREATE TABLE [dbo].[ApplicationErrorLog] ([ErrorDate] DATETIME NOT NULL, [ExceptionType] NVARCHAR(256) NULL, [Message] NVARCHAR(MAX) NULL, [StackTrace] NVARCHAR(MAX) NULL)", null);
        }

        public void InsertErrorLog(Exception ex)
        {
            Execute("INSERT INTO [dbo].[ApplicationErrorLog] ([ErrorDate], [ExceptionType], [Message], [StackTrace]) VALUES (@date, @type, @message, @stackTrace)", ex);
        }

        private void Execute(string commandText, Exception ex)
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(_connectionString))
                using (SqlCommand sqlCmd = new SqlCommand(commandText, sqlConn))
                {
                    if (ex != null)
                    {
                        sqlCmd.Parameters.AddWithValue("@date", DateTime.Now);
                        sqlCmd.Parameters.AddWithValue("@type", ex.GetType().FullName);
                        sqlCmd.Parameters.AddWithValue("@message", ex.Message);
                        sqlCmd.Parameters.AddWithValue("@stackTrace", (object)ex.StackTrace ?? DBNull.Value);
                    }

                    sqlConn.Open();
                    sqlCmd.ExecuteNonQuery();
                }
            }
            catch
            {
                // The error can't be logged where the database can't be reached.
            }
        }

        #endregion Methods
    }
}
