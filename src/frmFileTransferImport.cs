/*
 * Lets a user pick an export file, list the tables named in it and load its JSON into a SQL Server
 * database, either in the form or through a stored procedure on a background worker. The
 * connection string comes from the constructor or the configuration, and only its server and
 * database are shown and reused. LoadSelectedFile fills _jsonString and the table list, which the
 * Import button then consumes; the large-file button sends only the file path. Errors go through
 * ErrorController, which creates its log table first when the check reports it missing, before a
 * message box is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FileTransferImport
{
    public class frmFileTransferImport : Form
    {
        /// <summary>
        /// File text re-encoded to bytes with the encoding its reader settled on, so its length can
        /// differ from the file size on disk.
        /// </summary>
        private byte[] _document;
        /// <summary>
        /// Text after the end marker, set by LoadSelectedFile. It stays null if loading fails
        /// before the split, and btnExecute_Click trims it in place.
        /// </summary>
        private string _jsonString;
        private string _fileName;

        /// <summary>
        /// Set in backgroundWorker_DoWork so timer_Tick can report progress through the running
        /// worker.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _worker;
        private System.Timers.Timer _timer;

        private string _connectionString;
        /// <summary>
        /// Static copy of the connection string for the static ConvertBytesToString. Each new form
        /// overwrites it.
        /// </summary>
        private static string _connString;

        /// <summary>
        /// An empty or whitespace connection string falls back to the configured entry; a non-empty
        /// filename is loaded straight away.
        /// </summary>
        public frmFileTransferImport(string connectionString = "", string filename = "")
        {
            InitializeComponent();

            if (!string.IsNullOrWhiteSpace(connectionString))
            {
                _connectionString = connectionString;
            }
            else
            {
                _connectionString = ConfigurationManager.ConnectionStrings["ELTSnapConnection"].ToString();
            }

            _connString = _connectionString;
            LoadData(filename);
        }

        #region Methods

        /// <summary>
        /// Called on the worker thread from backgroundWorker_DoWork. The timer fires every 1500 ms,
        /// and each tick spends about 1000 ms sleeping between its three reports.
        /// </summary>
        public void InitTimer()
        {
            _timer = new System.Timers.Timer();
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Tick);
            _timer.Interval = 1500;
            // A direct first tick shows the label at once, but it runs on the worker thread and
            // holds up LargeJSON for about one second.
            timer_Tick(null, null);
            _timer.Enabled = true;
            _timer.Start();
        }

        /// <summary>
        /// Shows the server and database parsed from the connection string, clears both warning
        /// labels, and loads the file when one was passed in.
        /// </summary>
        private void LoadData(string filename)
        {
            // Server and database are read by key, so their order and any other parts don't
            // matter.
            SqlConnectionStringBuilder parsedString = new SqlConnectionStringBuilder(_connectionString);
            txtServer.Text = parsedString.DataSource;
            txtDatabase.Text = parsedString.InitialCatalog;

            lblWarning1.Text = "";
            lblWarning2.Text = "";

            if (!string.IsNullOrWhiteSpace(filename))
            {
                // Set first because LoadSelectedFile shows searchFile.FileName, not its own
                // parameter, as the chosen path.
                searchFile.FileName = filename;
                LoadSelectedFile(filename);
            }
        }

        /// <summary>
        /// Decodes the bytes with StreamReader, which reads a byte-order mark if one is present.
        /// Errors are logged and shown here, and an empty string is returned instead of an
        /// exception.
        /// </summary>
        private static string ConvertBytesToString(byte[] bytes)
        {
            string result = string.Empty;

            try
            {
                MemoryStream stream = new MemoryStream(bytes);
                stream.Position = 0;

                using (StreamReader reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                ErrorController errController = new ErrorController(_connString);
                if (errController.CheckIfApplicationLogTableExists() == false)
                {
                    errController.CreateErrorLogTable();
                }
                errController.InsertErrorLog(ex);

                MessageBox.Show(ex.Message + " Please contact us at info@helpdesk.example for assistance.",
                    "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return result;
        }

        /// <summary>
        /// Drives pbImport from 0 to 3: Increment(1) gives 1, Increment(2) gives 3, and
        /// Increment(3) stays clamped at the maximum of 3, then the bar is reset to 0. On any
        /// failure the table list, labels and both bars are cleared.
        /// </summary>
        private void LoadSelectedFile(string fileName)
        {
            // Picks the message shown in the outer catch: 1 gives the out-of-memory text, 2 the
            // size text, and anything else the exception text.
            int errorType = 0;

            try
            {
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    pbImport.Minimum = 0;
                    pbImport.Maximum = 3;
                    pbImport.Value = 0;
                    pbImport.Increment(1);

                    txtFileName.Text = "";
                    lblWarning1.Text = "";
                    lblWarning2.Text = "";
                    lbTableList.Items.Clear();
                    _jsonString = null;

                    // Checked before reading, so a file too big to read gets the size message.
                    if (new FileInfo(fileName).Length / 1024 / 1024 > 500)
                    {
                        errorType = 2;
                        throw new Exception();
                    }

                    StreamReader reader = new StreamReader(fileName);
                    // Reads the whole file into memory and then re-encodes it, so a large file is
                    // held twice at this point.
                    _document = reader.CurrentEncoding.GetBytes(reader.ReadToEnd());
                    reader.Close();

                    string fileContent = string.Empty;

                    try
                    {
                        fileContent = ConvertBytesToString(_document);
                    }
                    catch
                    {
                        errorType = 1;
                        throw;
                    }

                    // Checks the re-encoded byte count, which can exceed the size checked on disk
                    // when the encoding changes.
                    if (_document.Length / 1024 / 1024 > 500)
                    {
                        errorType = 2;
                        throw new Exception();
                    }

                    txtFileName.Text = searchFile.FileName;

                    try
                    {
                        // NUL characters are dropped before the markers are searched, so they
                        // can't split a marker or end up in table names.
                        fileContent = fileContent.Replace("\0", "");

                        string tablesMarker = "[exported_tables]:";
                        string endMarker = ",[end]";

                        // Example: "x[exported_tables]:A,B,[end]{...}" splits into "x" and
                        // "A,B,[end]{...}". The split on ",[end]" then gives "A,B" and "{...}", so
                        // the tables are A and B and _jsonString is "{...}".
                        string[] sections = fileContent.Split(new string[] { tablesMarker }, StringSplitOptions.None);

                        // Fewer than two parts means the tables marker is absent; the method
                        // returns early after resetting the name and both bars.
                        if (sections.Length < 2)
                        {
                            MessageBox.Show("Please insert a valid import JSON file.",
                                "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            reader.Close();
                            txtFileName.Text = "";
                            progress.Value = 0;
                            pbImport.Value = 0;
                            return;
                        }

                        // If ",[end]" is absent, content has one element and content[1] throws;
                        // the catch then sets errorType 1 and the out-of-memory message is shown.
                        string[] content = sections[1].Split(new string[] { endMarker }, StringSplitOptions.None);
                        string[] tables = content[0].Split(',');

                        lbTableList.Items.Clear();
                        pbImport.Increment(2);

                        _jsonString = content[1];

                        // Treats each character as two bytes, and the divisions truncate. For
                        // example, 30,000,000 characters gives 29,296, then 58,592, then 57, which
                        // falls in the warning range.
                        int sizeInMb = _jsonString.Length / 1024 * 2 / 1024;

                        // Only values from 51 to 499 show the slow-import warning; both branches
                        // list the tables the same way.
                        if (sizeInMb > 50 && sizeInMb < 500)
                        {
                            lblWarning1.Text = "Based on you machine configuration, please note that the import";
                            lblWarning2.Text = "process can take a while.";

                            foreach (string table in tables)
                            {
                                lbTableList.Items.Add(table);
                            }

                            reader.Close();
                            pbImport.Increment(3);
                        }
                        else
                        {
                            foreach (string table in tables)
                            {
                                lbTableList.Items.Add(table);
                            }

                            reader.Close();
                            pbImport.Increment(3);
                        }
                    }
                    catch
                    {
                        errorType = 1;
                        throw;
                    }

                    pbImport.Value = 0;
                }
            }
            catch (Exception ex)
            {
                // Uses the instance connection string, so errors are logged to the database this
                // form targets.
                ErrorController errController = new ErrorController(_connectionString);
                if (errController.CheckIfApplicationLogTableExists() == false)
                {
                    errController.CreateErrorLogTable();
                }
                errController.InsertErrorLog(ex);

                lblWarning1.Text = "";
                lblWarning2.Text = "";
                lbTableList.Items.Clear();
                pbImport.Value = 0;
                progress.Value = 0;

                if (errorType == 1)
                {
                    MessageBox.Show("While processing the file system run out of memory. Please export smaller pieces of data and try importing again, or choose the \"Import Large JSON File\" option.",
                        "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (errorType == 2)
                {
                    MessageBox.Show("File that you are trying to import is bigger than 500MB, which is the size we don't support. Please export your data in smaller pieces and try importing again.",
                        "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (errorType == 3)
                {
                    MessageBox.Show("Please insert a valid import JSON file.",
                        "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(ex.Message + " Please contact us at info@helpdesk.example for assistance.",
                        "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. It sends a random 16-character label made of letters and
        /// digits, the shown server and database, an empty note and the file path to the stored
        /// procedure. Success is judged only by the first result table having at least one row.
        /// </summary>
        private void LargeJSON()
        {
            if (!string.IsNullOrWhiteSpace(txtFileName.Text))
            {
                try
                {
                    string labelChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
                    char[] labelBuffer = new char[16];
                    // A new Random each call, seeded by the runtime, so two quick calls may
                    // produce the same label.
                    Random random = new Random();
                    string label;
                    string labelNotes;
                    DataSet dsResults;

                    for (int i = 0; i < labelBuffer.Length; i++)
                    {
                        labelBuffer[i] = labelChars[random.Next(labelChars.Length)];
                    }

                    label = new string(labelBuffer);
                    labelNotes = "";

                    dsResults = new DatabaseWrapper.SQLDatabaseWrapper(_connectionString).ExecuteStoredProcedure(
                        "[jtts].[Insert Into JSON Repository]",
                        new Dictionary<string, object>()
                        {
                            { "@label", label },
                            { "@server_name", txtServer.Text },
                            { "@database_name", txtDatabase.Text },
                            { "@label_notes", labelNotes },
                            { "@json_file", txtFileName.Text }
                        });

                    if (dsResults != null && dsResults.Tables.Count > 0 && dsResults.Tables[0].Rows.Count > 0)
                    {
                        MessageBox.Show("File successfully imported!",
                            "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show("The file could not be successfully imported. Please try again.",
                            "Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    ErrorController errController = new ErrorController(_connectionString);
                    if (errController.CheckIfApplicationLogTableExists() == false)
                    {
                        errController.CreateErrorLogTable();
                    }
                    errController.InsertErrorLog(ex);

                    MessageBox.Show(ex.Message + " Please contact us at info@helpdesk.example for assistance.",
                        "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// _fileName is recorded here only; loading goes through LoadSelectedFile with the dialog's
        /// path.
        /// </summary>
        private void btnSearchFile_Click(object sender, EventArgs e)
        {
            if (searchFile.ShowDialog() == DialogResult.OK)
            {
                _fileName = searchFile.FileName;
                LoadSelectedFile(searchFile.FileName);
            }
        }

        /// <summary>
        /// Uses progress from 0 to 3: 1 before the confirmation, 3 after Increment(2), then clamped
        /// at 3 and reset to 0 after the result message.
        /// </summary>
        private void btnExecute_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(txtFileName.Text))
                {
                    progress.Minimum = 0;
                    progress.Maximum = 3;
                    progress.Step = 1;
                    progress.Increment(1);

                    if (MessageBox.Show("The Import event will overwrite all content of the database. Are you sure you want to import selected data?",
                        "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Builds its own Trusted_Connection string from the shown server and
                        // database, so credentials in _connectionString are not used for the
                        // import.
                        JsonWrapper.JsonHelper jsonHelper =
                            new JsonWrapper.JsonHelper(string.Format("Data Source={0};Initial Catalog={1};Trusted_Connection=True;", txtServer.Text, txtDatabase.Text));

                        if (!string.IsNullOrWhiteSpace(txtFileName.Text))
                        {
                            try
                            {
                                progress.Increment(2);

                                // Example: "\"[{a},{b}]\"" becomes "[{a},{b}]" and then "{a},{b}".
                                // TrimStart and TrimEnd remove every repeated leading or trailing
                                // quote or bracket.
                                _jsonString = _jsonString.Replace("\0", "");
                                _jsonString = _jsonString.TrimStart('"').TrimEnd('"');
                                _jsonString = _jsonString.TrimStart('[').TrimEnd(']');

                                // The string that ImportJsonFile returns is shown to the user as
                                // the outcome.
                                MessageBox.Show(jsonHelper.ImportJsonFile(_jsonString, txtDatabase.Text, "N", "N", ""),
                                    "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                                progress.Increment(3);
                                progress.Value = 0;
                            }
                            catch (Exception ex)
                            {
                                // Any exception from the import shows the out-of-memory text and
                                // clears the file name, labels, table list and bar.
                                ErrorController errController = new ErrorController(_connectionString);
                                if (errController.CheckIfApplicationLogTableExists() == false)
                                {
                                    errController.CreateErrorLogTable();
                                }
                                errController.InsertErrorLog(ex);

                                MessageBox.Show("While processing the file system run out of memory. Please export smaller pieces of data and try importing again.",
                                    "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                txtFileName.Text = "";
                                lblWarning1.Text = "";
                                lblWarning2.Text = "";

                                lbTableList.Items.Clear();
                                progress.Value = 0;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Please select the file in order to proceed.",
                        "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    progress.Value = 0;
                }
            }
            catch (Exception ex)
            {
                ErrorController errController = new ErrorController(_connectionString);
                if (errController.CheckIfApplicationLogTableExists() == false)
                {
                    errController.CreateErrorLogTable();
                }
                errController.InsertErrorLog(ex);

                MessageBox.Show(ex.Message + " Please contact us at info@helpdesk.example for assistance.",
                    "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A click while the worker is busy is ignored, so only one large import runs at a time.
        /// </summary>
        private void ButtonLargeJSON_Click(object sender, EventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
                Application.EnableVisualStyles();
                progress.Style = ProgressBarStyle.Marquee;
                progress.MarqueeAnimationSpeed = 30;
                progress.Visible = true;

                try
                {
                    backgroundWorker.RunWorkerAsync();
                }
                catch
                {
                    MessageBox.Show("The file could not be successfully imported. Please try again.",
                        "Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Must be stored before InitTimer, because the first tick reports through _worker
            // straight away.
            _worker = sender as BackgroundWorker;
            InitTimer();
            LargeJSON();
        }

        /// <summary>
        /// Reports 1, 2 and 3 about 500 ms apart; the number is the count of dots shown. Any
        /// exception while reporting stops the timer.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                _worker.ReportProgress(1);
                System.Threading.Thread.Sleep(500); //0.5 second intervals
                _worker.ReportProgress(2);
                System.Threading.Thread.Sleep(500); //0.5 second intervals
                _worker.ReportProgress(3);
            }
            catch
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// Runs on the UI thread through the worker, so it may set the label text directly.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                lblWarning1.Text = "The file is being imported. Please wait .";
                return;
            }

            if (e.ProgressPercentage == 2)
            {
                lblWarning1.Text = "The file is being imported. Please wait . .";
                return;
            }

            if (e.ProgressPercentage == 3)
            {
                lblWarning1.Text = "The file is being imported. Please wait . . .";
            }
        }

        /// <summary>
        /// Stops the timer so that ticks stop reporting once the import ends. The bar goes back to
        /// Continuous style but stays visible.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            txtFileName.Text = "";
            lblWarning1.Text = "";
            lblWarning2.Text = "";
            _timer.Stop();
            progress.Style = ProgressBarStyle.Continuous;
        }

        #endregion Events

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container and then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It also wires both import buttons and the Open button. It sets
        /// WorkerReportsProgress, which the worker's ReportProgress calls require.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.groupBox3 = new GroupBox();
            this.txtDatabase = new TextBox();
            this.txtServer = new TextBox();
            this.label6 = new Label();
            this.label5 = new Label();
            this.btnExecute = new Button();
            this.groupBox1 = new GroupBox();
            this.lblWarning2 = new Label();
            this.lblWarning1 = new Label();
            this.label2 = new Label();
            this.txtFileName = new TextBox();
            this.btnSearchFile = new Button();
            this.searchFile = new OpenFileDialog();
            this.progress = new ProgressBar();
            this.helpProvider1 = new HelpProvider();
            this.lbTableList = new ListBox();
            this.label4 = new Label();
            this.pbImport = new ProgressBar();
            this.buttonLargeJSON = new Button();
            this.backgroundWorker = new BackgroundWorker();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(12, 2);
            this.label1.Name = "label1";
            this.label1.Size = new Size(306, 29);
            this.label1.TabIndex = 0;
            this.label1.Text = "Json File Transfer Import";
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
            this.groupBox3.Controls.Add(this.txtDatabase);
            this.groupBox3.Controls.Add(this.txtServer);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Location = new Point(16, 366);
            this.groupBox3.Margin = new Padding(3, 2, 3, 2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new Padding(3, 2, 3, 2);
            this.groupBox3.Size = new Size(435, 80);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            // 
            // txtDatabase
            // 
            this.txtDatabase.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.txtDatabase.Location = new Point(171, 46);
            this.txtDatabase.Margin = new Padding(3, 2, 3, 2);
            this.txtDatabase.Name = "txtDatabase";
            this.txtDatabase.ReadOnly = true;
            this.txtDatabase.Size = new Size(259, 22);
            this.txtDatabase.TabIndex = 5;
            this.txtDatabase.TabStop = false;
            // 
            // txtServer
            // 
            this.txtServer.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.txtServer.Location = new Point(171, 16);
            this.txtServer.Margin = new Padding(3, 2, 3, 2);
            this.txtServer.Name = "txtServer";
            this.txtServer.ReadOnly = true;
            this.txtServer.Size = new Size(259, 22);
            this.txtServer.TabIndex = 4;
            this.txtServer.TabStop = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(7, 47);
            this.label6.Name = "label6";
            this.label6.Size = new Size(128, 17);
            this.label6.TabIndex = 3;
            this.label6.Text = "Import to Database";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(7, 18);
            this.label5.Name = "label5";
            this.label5.Size = new Size(157, 17);
            this.label5.TabIndex = 2;
            this.label5.Text = "Destination SQL Server";
            // 
            // btnExecute
            // 
            this.btnExecute.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnExecute.Location = new Point(283, 450);
            this.btnExecute.Margin = new Padding(3, 2, 3, 2);
            this.btnExecute.Name = "btnExecute";
            this.btnExecute.Size = new Size(162, 26);
            this.btnExecute.TabIndex = 3;
            this.btnExecute.Text = "Import";
            this.btnExecute.UseVisualStyleBackColor = true;
            this.btnExecute.Click += new EventHandler(this.btnExecute_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.groupBox1.Controls.Add(this.lblWarning2);
            this.groupBox1.Controls.Add(this.lblWarning1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.txtFileName);
            this.groupBox1.Controls.Add(this.btnSearchFile);
            this.groupBox1.Location = new Point(16, 37);
            this.groupBox1.Margin = new Padding(3, 2, 3, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(3, 2, 3, 2);
            this.groupBox1.Size = new Size(435, 108);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Import File";
            // 
            // lblWarning2
            // 
            this.lblWarning2.AutoSize = true;
            this.lblWarning2.ForeColor = Color.RoyalBlue;
            this.lblWarning2.Location = new Point(3, 86);
            this.lblWarning2.Name = "lblWarning2";
            this.lblWarning2.Size = new Size(16, 17);
            this.lblWarning2.TabIndex = 4;
            this.lblWarning2.Text = "2";
            // 
            // lblWarning1
            // 
            this.lblWarning1.AutoSize = true;
            this.lblWarning1.ForeColor = Color.RoyalBlue;
            this.lblWarning1.Location = new Point(3, 69);
            this.lblWarning1.Name = "lblWarning1";
            this.lblWarning1.Size = new Size(16, 17);
            this.lblWarning1.TabIndex = 3;
            this.lblWarning1.Text = "1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(7, 21);
            this.label2.Name = "label2";
            this.label2.Size = new Size(73, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "Select File";
            // 
            // txtFileName
            // 
            this.txtFileName.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.txtFileName.Location = new Point(5, 43);
            this.txtFileName.Margin = new Padding(3, 2, 3, 2);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new Size(343, 22);
            this.txtFileName.TabIndex = 0;
            this.txtFileName.TabStop = false;
            // 
            // btnSearchFile
            // 
            this.btnSearchFile.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right)));
            this.btnSearchFile.Location = new Point(355, 41);
            this.btnSearchFile.Margin = new Padding(3, 2, 3, 2);
            this.btnSearchFile.Name = "btnSearchFile";
            this.btnSearchFile.Size = new Size(75, 26);
            this.btnSearchFile.TabIndex = 0;
            this.btnSearchFile.Text = "Open";
            this.btnSearchFile.UseVisualStyleBackColor = true;
            this.btnSearchFile.Click += new EventHandler(this.btnSearchFile_Click);
            // 
            // searchFile
            // 
            this.searchFile.FileName = "openFileDialog1";
            // 
            // progress
            // 
            this.progress.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
            this.progress.Location = new Point(16, 485);
            this.progress.Margin = new Padding(3, 2, 3, 2);
            this.progress.Name = "progress";
            this.progress.Size = new Size(430, 23);
            this.progress.TabIndex = 15;
            // 
            // lbTableList
            // 
            this.lbTableList.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lbTableList.FormattingEnabled = true;
            this.lbTableList.HorizontalScrollbar = true;
            this.lbTableList.ItemHeight = 16;
            this.lbTableList.Location = new Point(21, 176);
            this.lbTableList.Margin = new Padding(3, 2, 3, 2);
            this.lbTableList.Name = "lbTableList";
            this.lbTableList.SelectionMode = SelectionMode.MultiSimple;
            this.lbTableList.Size = new Size(424, 148);
            this.lbTableList.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(19, 150);
            this.label4.Name = "label4";
            this.label4.Size = new Size(71, 18);
            this.label4.TabIndex = 9;
            this.label4.Text = "Table List";
            // 
            // pbImport
            // 
            this.pbImport.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
            this.pbImport.Location = new Point(16, 334);
            this.pbImport.Margin = new Padding(3, 2, 3, 2);
            this.pbImport.Name = "pbImport";
            this.pbImport.Size = new Size(429, 23);
            this.pbImport.TabIndex = 20;
            // 
            // buttonLargeJSON
            // 
            this.buttonLargeJSON.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonLargeJSON.Location = new Point(89, 450);
            this.buttonLargeJSON.Margin = new Padding(3, 2, 3, 2);
            this.buttonLargeJSON.Name = "buttonLargeJSON";
            this.buttonLargeJSON.Size = new Size(188, 26);
            this.buttonLargeJSON.TabIndex = 22;
            this.buttonLargeJSON.Text = "Import Large JSON File";
            this.buttonLargeJSON.UseVisualStyleBackColor = true;
            this.buttonLargeJSON.Click += new EventHandler(this.ButtonLargeJSON_Click);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            // 
            // frmFileTransferImport
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(461, 516);
            this.Controls.Add(this.buttonLargeJSON);
            this.Controls.Add(this.pbImport);
            this.Controls.Add(this.lbTableList);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.progress);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnExecute);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.label1);
            this.Margin = new Padding(3, 2, 3, 2);
            this.Name = "frmFileTransferImport";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "File Transfer";
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label label1;
        private GroupBox groupBox3;
        private Label label6;
        private Label label5;
        private Button btnExecute;
        private GroupBox groupBox1;
        /// <summary>
        /// Holds the last chosen path, which LoadSelectedFile copies into txtFileName.
        /// </summary>
        private OpenFileDialog searchFile;
        private Label label2;
        private TextBox txtFileName;
        private Button btnSearchFile;
        private ProgressBar progress;
        private HelpProvider helpProvider1;
        private TextBox txtDatabase;
        private TextBox txtServer;
        private ListBox lbTableList;
        private Label label4;
        private ProgressBar pbImport;
        private Label lblWarning2;
        private Label lblWarning1;
        private Button buttonLargeJSON;
        private BackgroundWorker backgroundWorker;

        #endregion
    }
}
