/*
 * Checks that the configured connection string can open a connection, then runs the import form.
 * If that check or the form itself throws, the exception is logged through ErrorController and the
 * user is warned. A connection form then starts, filled in from the parts of the same string.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Configuration;

namespace FileTransferImport
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Read before the try so the catch block can reuse the same string for logging and for
            // the fallback form.
            string currentConnectionString = ConfigurationManager.ConnectionStrings["ELTSnapConnection"].ToString();
            SqlConnection sqlConn = null;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                sqlConn = new SqlConnection(currentConnectionString);
                // Opening the connection is the whole test. A bad server, database or login throws
                // here and sends control to the catch. The connection is closed at once and is not
                // handed to the form.
                sqlConn.Open();
                sqlConn.Close();
                Application.Run(new frmFileTransferImport());
            }
            catch (Exception ex)
            {
                //Log Error
                ErrorController errController = new ErrorController(currentConnectionString);
                // The log table is created on demand, so logging still works against a database
                // that has never logged before.
                if (errController.CheckIfApplicationLogTableExists() == false)
                {
                    errController.CreateErrorLogTable();
                }
                errController.InsertErrorLog(ex);

                //Exception Handling
                if (sqlConn != null)
                    sqlConn.Close();
                MessageBox.Show("Provided connection string is invalid. Please enter a valid connection string and try again!",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The parts are read by key, in any order; a part left out gives its default.
                SqlConnectionStringBuilder parsedString = new SqlConnectionStringBuilder(currentConnectionString);

                // The fallback form gets the server, the database and the integrated-security flag
                // as text; the last two arguments are passed as null and empty.
                Application.Run(new FileTransferImport.frmChangeConnection(parsedString.DataSource, 
                    parsedString.InitialCatalog, parsedString.IntegratedSecurity.ToString(), null, string.Empty));
            }
        }
    }
}
