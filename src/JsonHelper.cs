using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonWrapper
{
    /// <summary>
    /// Imports the data part of an export file: comma-separated JSON elements, one for each table
    /// named in the file's header, each as { "table": "schema.name", "rows": [ { column: value } ] }.
    /// </summary>
    public class JsonHelper
    {
        private string _connectionString;

        public JsonHelper(string connectionString)
        {
            _connectionString = connectionString;
        }

        #region Methods

        /// <summary>
        /// Replaces the content of each destination table with the file's rows and returns what
        /// was imported, or which table is missing or why the data can't be read. The last three
        /// arguments are passed on by the import form and have no meaning here.
        /// </summary>
        public string ImportJsonFile(string jsonContent, string databaseName, string firstOption, string secondOption, string thirdOption)
        {
            JArray tables;

            try
            {
                tables = JArray.Parse("[" + jsonContent + "]");
            }
            catch (JsonReaderException ex)
            {
                return "The import data could not be read: " + ex.Message;
            }

            using (SqlConnection sqlConn = new SqlConnection(_connectionString))
            {
                sqlConn.Open();

                List<string[]> names = tables.Select(table => SplitTableName((string)table["table"])).ToList();

                // Every destination table is checked before any is changed.
                foreach (string[] name in names)
                {
                    using (SqlCommand sqlCmd = new SqlCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @table", sqlConn))
                    {
                        sqlCmd.Parameters.AddWithValue("@schema", name[0]);
                        sqlCmd.Parameters.AddWithValue("@table", name[1]);

                        if (Convert.ToInt32(sqlCmd.ExecuteScalar()) == 0)
                        {
                            return string.Format("The table {0}.{1} does not exist in the database {2}. Nothing was imported.", name[0], name[1], databaseName);
                        }
                    }
                }

                List<string> imported = new List<string>();

                for (int t = 0; t < tables.Count; t++)
                {
                    string[] name = names[t];
                    string tableName = Quote(name[0]) + "." + Quote(name[1]);
                    JArray rows = (JArray)tables[t]["rows"] ?? new JArray();

                    using (SqlCommand sqlCmd = new SqlCommand("DELETE FROM " + tableName, sqlConn))
                    {
                        sqlCmd.ExecuteNonQuery();
                    }

                    foreach (JObject row in rows)
                    {
                        List<JProperty> columns = row.Properties().ToList();

                        using (SqlCommand sqlCmd = new SqlCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName,
                            string.Join(", ", columns.Select(c => Quote(c.Name))),
                            string.Join(", ", columns.Select((c, i) => "@p" + i))), sqlConn))
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                object value = columns[i].Value is JValue jValue ? jValue.Value : columns[i].Value.ToString(Formatting.None);
                                sqlCmd.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
                            }

                            sqlCmd.ExecuteNonQuery();
                        }
                    }

                    imported.Add(string.Format("{0}.{1}: {2} rows", name[0], name[1], rows.Count));
                }

                return string.Format("Imported {0} tables into {1}:{2}{3}", imported.Count, databaseName,
                    Environment.NewLine, string.Join(Environment.NewLine, imported));
            }
        }

        /// <summary>
        /// "schema.table" or "[schema].[table]" into schema and table; a name without schema is in dbo.
        /// </summary>
        private static string[] SplitTableName(string tableName)
        {
            string[] parts = tableName.Replace("[", "").Replace("]", "").Split('.');
            return parts.Length > 1 ? new string[] { parts[0], parts[1] } : new string[] { "dbo", parts[0] };
        }

        private static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        #endregion Methods
    }
}
