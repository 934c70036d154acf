/*
 * Integration tests that run against the live SQL Server named by the ELTSnapConnection connection
 * string, covering the import form, error logging, the JSON repository procedure, the JSON import
 * helper and the connection form. The static Database class gives every test class its shared
 * helpers: one-off queries, temp export files in the header format the form reads, a timer that
 * answers modal dialogs, and control lookup by name. Tests drop and recreate shared tables such as
 * ImportCustomers, which is why parallel test runs are turned off. ChangeConnectionTests rewrites
 * the test config file and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FileTransferImport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileTransferImport.Tests
{
    /// <summary>
    /// Each helper that touches the database opens and disposes its own connection, so no
    /// connection state carries over from one test to the next.
    /// </summary>
    public static class Database
    {
        public static string ConnectionString
        {
            // Looked up on every access; if the config has no ELTSnapConnection entry, the indexer
            // returns null and ToString throws.
            get { return ConfigurationManager.ConnectionStrings["ELTSnapConnection"].ToString(); }
        }

        public static object Scalar(string commandText, string parameterValue = null)
        {
            using (SqlConnection sqlConn = new SqlConnection(ConnectionString))
            using (SqlCommand sqlCmd = new SqlCommand(commandText, sqlConn))
            {
                if (parameterValue != null)
                {
                    sqlCmd.Parameters.AddWithValue("@value", parameterValue);
                }

                sqlConn.Open();
                // ExecuteScalar gives null when no row comes back and DBNull.Value for a SQL NULL;
                // ImportReplacesTablesWithRowsOfFile relies on the latter.
                return sqlCmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The name comes from a GUID, so files never collide between tests. For example, tables
        /// "dbo.A,dbo.B" and data "{x}" give a second line of
        /// [exported_tables]:dbo.A,dbo.B,[end]"[{x}]".
        /// </summary>
        public static string ExportFile(string tables, string data)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, "Exported by the tests\r\n[exported_tables]:" + tables + ",[end]\"[" + data + "]\"");
            return path;
        }

        /// <summary>
        /// Answers each message box with Yes as soon as it is shown; one without Yes just closes.
        /// </summary>
        public static Timer AnswerMessageBoxesYes()
        {
            // A Windows Forms timer ticks through the UI thread's message loop, so it still fires
            // while a modal dialog runs its own loop on that thread. Setting DialogResult on a
            // modal form ends its ShowDialog with that result. The caller disposes the timer to
            // stop it.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot first, so OpenForms is not enumerated while dialogs are
                // closing.
                foreach (Form messageBox in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    messageBox.DialogResult = DialogResult.Yes;
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Searches all nested controls and reads the first match; if no control has that name,
        /// indexing the empty array throws.
        /// </summary>
        public static string Text(Form form, string controlName)
        {
            return form.Controls.Find(controlName, true)[0].Text;
        }
    }

    /// <summary>
    /// Drives frmFileTransferImport through its constructors and its named child controls, much as
    /// a user would.
    /// </summary>
    public class ImportFormTests
    {
        [Fact]
        public void StartShowsServerAndDatabaseOfConfiguredConnection()
        {
            // Expected server and catalog come from the same configured string that the
            // parameterless constructor uses.
            SqlConnectionStringBuilder configured = new SqlConnectionStringBuilder(Database.ConnectionString);
            // Confirms that the database is reachable, so a connection problem fails here rather
            // than as a mismatched text.
            Assert.Equal(1, Convert.ToInt32(Database.Scalar("SELECT 1")));

            using (frmFileTransferImport form = new frmFileTransferImport())
            {
                Assert.Equal(configured.DataSource, Database.Text(form, "txtServer"));
                Assert.Equal(configured.InitialCatalog, Database.Text(form, "txtDatabase"));
            }

            // The catalog name contains '=', and the test expects it shown whole, so only the
            // first '=' of each pair may split key from value.
            using (frmFileTransferImport form = new frmFileTransferImport("Initial Catalog=Other=Catalog;Data Source=" + configured.DataSource))
            {
                Assert.Equal(configured.DataSource, Database.Text(form, "txtServer"));
                Assert.Equal("Other=Catalog", Database.Text(form, "txtDatabase"));
            }
        }

        [Fact]
        public void OpenFileListsTablesOfItsHeader()
        {
            // The header lists two tables but the data holds only one, so the list box is expected
            // to follow the header.
            string path = Database.ExportFile("dbo.Customers,dbo.Orders", "{\"table\":\"dbo.Customers\",\"rows\":[]}");

            using (frmFileTransferImport form = new frmFileTransferImport(Database.ConnectionString, path))
            {
                ListBox tableList = (ListBox)form.Controls.Find("lbTableList", true)[0];
                Assert.Equal(new[] { "dbo.Customers", "dbo.Orders" }, tableList.Items.Cast<string>());
                Assert.Equal(path, Database.Text(form, "txtFileName"));
            }
        }

        [Fact]
        public void ImportAfterOpeningFileWithoutEndMarkerKeepsEarlierFileOut()
        {
            // Starts from an empty table, so the final count reflects only what this test
            // imported.
            Database.Scalar("DROP TABLE IF EXISTS [dbo].[ImportCustomers]");
            Database.Scalar("CREATE TABLE [dbo].[ImportCustomers] ([Id] INT NOT NULL)");
            string path = Database.ExportFile("dbo.ImportCustomers", "{\"table\":\"dbo.ImportCustomers\",\"rows\":[{\"Id\":1}]}");
            string badPath = path + ".bad";
            // Same content with the ",[end]" marker removed.
            File.WriteAllText(badPath, File.ReadAllText(path).Replace(",[end]", ""));

            using (frmFileTransferImport form = new frmFileTransferImport(Database.ConnectionString, path))
            using (Database.AnswerMessageBoxesYes())
            {
                // As the Open button does with the file chosen next, then Import.
                form.Show();
                ((OpenFileDialog)typeof(frmFileTransferImport).GetField("searchFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).FileName = badPath;
                // Sets the private dialog's FileName and then calls LoadSelectedFile by
                // reflection, to mimic choosing a file with Open. Any confirmation boxes are
                // answered Yes so that nothing blocks.
                typeof(frmFileTransferImport).GetMethod("LoadSelectedFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { badPath });
                ((Button)form.Controls.Find("btnExecute", true)[0]).PerformClick();
            }

            // Zero rows means the Id 1 row of the earlier, valid file was not imported after the
            // bad file was loaded.
            Assert.Equal(0, Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM [dbo].[ImportCustomers]")));
        }
    }

    public class ErrorControllerTests
    {
        [Fact]
        public void CaughtExceptionLandsInLogTableThatFirstCallCreates()
        {
            // Dropping the log table first makes the initial existence check come back false.
            Database.Scalar("DROP TABLE IF EXISTS [dbo].[ApplicationErrorLog]");
            string message = "Logged by the tests " + Guid.NewGuid();

            ErrorController errController = new ErrorController(Database.ConnectionString);
            Assert.False(errController.CheckIfApplicationLogTableExists());
            errController.CreateErrorLogTable();
            Assert.True(errController.CheckIfApplicationLogTableExists());
            errController.InsertErrorLog(new InvalidOperationException(message));

            // The GUID in the message ensures that the lookup finds only the row written in this
            // run.
            Assert.Equal(typeof(InvalidOperationException).FullName,
                Database.Scalar("SELECT [ExceptionType] FROM [dbo].[ApplicationErrorLog] WHERE [Message] = @value", message));
        }

        [Fact]
        public void UnreachableDatabaseLetsNoExceptionOut()
        {
            // Port 1 on localhost with a two-second timeout makes every connection fail fast. The
            // test passes if the check returns false and none of the three calls throws.
            ErrorController errController = new ErrorController("Data Source=localhost,1;Initial Catalog=FileTransfer;Integrated Security=True;Connect Timeout=2");

            Assert.False(errController.CheckIfApplicationLogTableExists());
            errController.CreateErrorLogTable();
            errController.InsertErrorLog(new InvalidOperationException("not logged"));
        }
    }

    public class LargeJsonTests
    {
        [Fact]
        public void RepositoryProcedureQueuesFileContent()
        {
            string path = Database.ExportFile("dbo.Customers", "{\"table\":\"dbo.Customers\",\"rows\":[{\"Id\":1}]}");
            string label = Guid.NewGuid().ToString("N").Substring(0, 16);

            // The procedure receives only the file path, yet json_content must equal the file's
            // text, so the path has to be readable from where the procedure runs.
            DataSet dsResults = new DatabaseWrapper.SQLDatabaseWrapper(Database.ConnectionString).ExecuteStoredProcedure(
                "[jtts].[Insert Into JSON Repository]",
                new Dictionary<string, object>()
                {
                    { "@label", label },
                    { "@server_name", "localhost" },
                    { "@database_name", "FileTransfer" },
                    { "@label_notes", "" },
                    { "@json_file", path }
                });

            // The first result set's first row is expected to echo back the label.
            Assert.Equal(label, dsResults.Tables[0].Rows[0]["label"]);
            Assert.Equal(File.ReadAllText(path),
                Database.Scalar("SELECT [json_content] FROM [jtts].[JSON Repository] WHERE [label] = @value", label));
        }
    }

    public class JsonHelperTests
    {
        private readonly JsonWrapper.JsonHelper _jsonHelper;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with both tables
        /// recreated and holding a single Id 99 row.
        /// </summary>
        public JsonHelperTests()
        {
            Database.Scalar("DROP TABLE IF EXISTS [dbo].[ImportCustomers], [dbo].[ImportOrders]");
            Database.Scalar("CREATE TABLE [dbo].[ImportCustomers] ([Id] INT NOT NULL, [Name] NVARCHAR(100) NULL)");
            Database.Scalar("CREATE TABLE [dbo].[ImportOrders] ([Id] INT NOT NULL, [Amount] DECIMAL(10,2) NULL, [Shipped] DATETIME NULL)");
            Database.Scalar("INSERT INTO [dbo].[ImportCustomers] ([Id], [Name]) VALUES (99, 'old')");
            Database.Scalar("INSERT INTO [dbo].[ImportOrders] ([Id], [Amount]) VALUES (99, 1)");

            SqlConnectionStringBuilder configured = new SqlConnectionStringBuilder(Database.ConnectionString);
            // Keeps only the server and catalog from the configured string and adds
            // Trusted_Connection, dropping any other settings.
            _jsonHelper = new JsonWrapper.JsonHelper(string.Format("Data Source={0};Initial Catalog={1};Trusted_Connection=True;",
                configured.DataSource, configured.InitialCatalog));
        }

        [Fact]
        public void ImportReplacesTablesWithRowsOfFile()
        {
            // The data is comma-separated table objects with no outer brackets. The second object
            // uses a bracketed name that the result is expected to report as dbo.ImportOrders.
            string result = _jsonHelper.ImportJsonFile(
                "{\"table\":\"dbo.ImportCustomers\",\"rows\":[{\"Id\":1,\"Name\":\"Ann\"},{\"Id\":2,\"Name\":null}]}," +
                "{\"table\":\"[dbo].[ImportOrders]\",\"rows\":[{\"Id\":7,\"Amount\":12.5,\"Shipped\":\"2024-05-06T07:08:09\"}]}",
                "FileTransfer", "N", "N", "");

            Assert.Contains("dbo.ImportCustomers: 2 rows", result);
            Assert.Contains("dbo.ImportOrders: 1 rows", result);
            // Two rows rather than three shows that the Id 99 row was removed, so each table is
            // replaced, not appended to.
            Assert.Equal(2, Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM [dbo].[ImportCustomers]")));
            Assert.Equal("Ann", Database.Scalar("SELECT [Name] FROM [dbo].[ImportCustomers] WHERE [Id] = 1"));
            Assert.Equal(DBNull.Value, Database.Scalar("SELECT [Name] FROM [dbo].[ImportCustomers] WHERE [Id] = 2"));
            Assert.Equal(1, Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM [dbo].[ImportOrders]")));
            Assert.Equal(12.5m, Database.Scalar("SELECT [Amount] FROM [dbo].[ImportOrders] WHERE [Id] = 7"));
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), Database.Scalar("SELECT [Shipped] FROM [dbo].[ImportOrders]"));
        }

        [Fact]
        public void MissingTableIsNamedAndNothingIsChanged()
        {
            string result = _jsonHelper.ImportJsonFile(
                "{\"table\":\"dbo.ImportCustomers\",\"rows\":[]},{\"table\":\"dbo.NoSuchTable\",\"rows\":[]}",
                "FileTransfer", "N", "N", "");

            // The missing table is named in the result, and ImportCustomers still holds its Id 99
            // row, so no table is emptied when one of them is missing.
            Assert.Contains("dbo.NoSuchTable", result);
            Assert.Equal(1, Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM [dbo].[ImportCustomers]")));
        }

        [Fact]
        public void UnreadableDataGetsMessage()
        {
            // The JSON is cut off after the first key.
            string result = _jsonHelper.ImportJsonFile("{\"table\":", "FileTransfer", "N", "N", "");

            Assert.StartsWith("The import data could not be read", result);
        }
    }

    public class ChangeConnectionTests
    {
        [Fact]
        public void ConnectingValuesAreSavedAndOpenImportForm()
        {
            // The connection form writes to this AppDomain's config file, so its text is saved
            // first for restoring.
            string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            string originalConfig = File.ReadAllText(configFile);

            try
            {
                using (frmChangeConnection form = new frmChangeConnection("localhost", "OtherCatalog", "True", null, string.Empty))
                {
                    form.Show();
                    ((Button)form.Controls.Find("btnConnect", true)[0]).PerformClick();

                    // Read as the next start reads it.
                    ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                    // Reads the file from disk through a file map, because
                    // ConfigurationManager.ConnectionStrings keeps the values it loaded at first
                    // use.
                    fileMap.ExeConfigFilename = configFile;
                    Assert.Equal("Data Source=localhost;Initial Catalog=OtherCatalog;Integrated Security=True", ConfigurationManager.OpenMappedExeConfiguration(
                        fileMap, ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings["ELTSnapConnection"].ConnectionString);
                    // Clicking Connect is expected to leave exactly one open import form, already
                    // showing the new catalog.
                    frmFileTransferImport importForm = Application.OpenForms.OfType<frmFileTransferImport>().Single();
                    Assert.Equal("OtherCatalog", Database.Text(importForm, "txtDatabase"));
                    importForm.Close();
                    // Closing the import form is expected to dispose the connection form as well.
                    Assert.True(form.IsDisposed);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so later tests read the original connection
                // string.
                File.WriteAllText(configFile, originalConfig);
            }
        }
    }
}
