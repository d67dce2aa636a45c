/*
 * Runs SQL script files against a SQL Server database and reports failures as counts. Setup must
 * run first: it stores the connection string and loads a case-insensitive snapshot of the names in
 * sysobjects and sys.types. The import methods use that snapshot to decide whether to skip an
 * object, or drop it before recreating it. Each file is split into batches on GO lines, and every
 * batch runs on its own new connection. The snapshot is not refreshed after drops or imports, so
 * it describes the database as it was when Setup ran.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;

using log4net;

using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Interfaces;

namespace RENDALOR.Database.Comparator.Engines.MSSQL
{
    public class MSSQLImporter : ISQLImporter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MSSQLImporter));

        /// <summary>
        /// Maps object or type names, compared case-insensitively, to their sysobjects xtype or
        /// sys.types user_type_id as text. It is filled by LoadObjects.
        /// </summary>
        private Dictionary<string, string> m_dbObjectHash;

        /// <summary>
        /// Constructor
        /// </summary>
        public MSSQLImporter()
        {
            DataDirectory = string.Empty;
            m_dbObjectHash = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        }

        public void Setup(string connectionString)
        {
            ConnectionString = connectionString;
            LoadObjects();
        }

        /// <summary>
        /// Imports a SQL script file.
        /// </summary>
        /// <param name="filename"></param>
        public void ImportFromFile(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    log.WarnFormat("File [{0}] does not exist", filename);
                    return;
                }
                StringBuilder buffer = new StringBuilder();
                log.DebugFormat("Importing SQL from File [{0}]", filename);
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

                try
                {
                    StreamReader sr = new StreamReader(fs);
                    string line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Only a line that is exactly "go", in any case, ends a batch; the line
                        // itself is not sent. A line with surrounding spaces or other text stays
                        // in the batch.
                        if (line.ToLower().Equals("go"))
                        {
                            ExecuteSql(buffer.ToString());
                            buffer.Length = 0;
                        }
                        else
                            buffer.AppendLine(line);
                    }
                }
                finally
                {
                    fs.Close();
                }
                // Text after the last GO, or a file with no GO lines, runs as a final batch.
                if (buffer.Length > 0)
                {
                    ExecuteSql(buffer.ToString());
                    buffer.Length = 0;
                }
            }
            catch (Exception exc)
            {
                log.Error(string.Format("Error importing from file {0}", filename), exc);
                throw;
            }
        }

        /// <summary>
        /// Runs the script for each type name that is not yet in the snapshot and leaves existing
        /// types untouched. It returns the number of files that threw, and one failure does not
        /// stop the rest.
        /// </summary>
        public int ImportUserDefinedFileType(SQLFileList fileList)
        {
            int errors = 0;

            for (int i = 0; i < fileList.Count; i++)
            {
                SQLFile file = fileList.File(i);
                log.InfoFormat("Importing user defined type {0}", file.SQLObjectName);
                try
                {
                    if (!ObjectExists(file.SQLObjectName))
                        ImportFromFile(BuildFileName(fileList.BaseDirectory, file.Name));
                }
                catch (Exception exc)
                {
                    errors++;
                    log.Error(string.Format("Error importing stored procedure {0}", file.SQLObjectName), exc);
                }
            }
            return errors;
        }

        /// <summary>
        /// Each listed procedure is dropped if the snapshot has its name and is then recreated from
        /// its file. A failed drop skips that file's import and is counted as one error.
        /// </summary>
        public int ImportStoredProcedure(SQLFileList fileList)
        {
            int errors = 0;

            for (int i = 0; i < fileList.Count; i++)
            {
                SQLFile file = fileList.File(i);
                log.InfoFormat("Importing stored procedure {0}", file.SQLObjectName);

                try
                {
                    if (ObjectExists(file.SQLObjectName))
                        DropStoredProcedure(file.SQLObjectName);

                    ImportFromFile(BuildFileName(fileList.BaseDirectory, file.Name));
                }
                catch (Exception exc)
                {
                    errors++;
                    log.Error(string.Format("Error importing stored procedure {0}", file.SQLObjectName), exc);
                }
            }
            return errors;
        }

        public int ImportTrigger(SQLFileList fileList)
        {
            int errors = 0;

            for (int i = 0; i < fileList.Count; i++)
            {
                SQLFile file = fileList.File(i);
                log.InfoFormat("Importing trigger {0}", file.SQLObjectName);

                try
                {
                    if (ObjectExists(file.SQLObjectName))
                        DropTrigger(file.SQLObjectName);
                    ImportFromFile(BuildFileName(fileList.BaseDirectory, file.Name));
                }
                catch (Exception exc)
                {
                    errors++;
                    log.Error(string.Format("Error importing trigger {0}", file.SQLObjectName), exc);
                }
            }
            return errors;
        }

        public int ImportView(SQLFileList fileList)
        {
            int errors = 0;

            for (int i = 0; i < fileList.Count; i++)
            {
                SQLFile file = fileList.File(i);
                log.InfoFormat("Importing view {0}", file.SQLObjectName);
                try
                {
                    if (ObjectExists(file.SQLObjectName))
                        DropView(file.SQLObjectName);

                    ImportFromFile(BuildFileName(fileList.BaseDirectory, file.Name));
                }
                catch (Exception exc)
                {
                    errors++;
                    log.Error(string.Format("Error importing view {0}", file.SQLObjectName), exc);
                }
            }
            return errors;
        }

        /// <summary>
        /// Runs every file without checking whether its object exists, and counts the files that
        /// throw.
        /// </summary>
        public int ImportGeneral(SQLFileList fileList)
        {
            int errors = 0;

            for (int i = 0; i < fileList.Count; i++)
            {
                SQLFile file = fileList.File(i);
                log.InfoFormat("Importing file {0}", file.SQLObjectName);

                try
                {
                    ImportFromFile(BuildFileName(fileList.BaseDirectory, file.Name));
                }
                catch (Exception exc)
                {
                    errors++;
                    log.Error(string.Format("Error importing file {0}", file.SQLObjectName), exc);
                }
            }
            return errors;
        }

        public int ImportFunction(SQLFileList fileList)
        {
            int errors = 0;

            for (int i = 0; i < fileList.Count; i++)
            {
                SQLFile file = fileList.File(i);
                log.InfoFormat("Importing function {0}", file.SQLObjectName);

                try
                {
                    // NeverDrop functions are created only when absent, so an existing definition
                    // is kept as it is. Other functions are dropped and recreated.
                    if (file.NeverDrop)
                    {
                        if (!ObjectExists(file.SQLObjectName))
                            ImportFromFile(BuildFileName(fileList.BaseDirectory, file.Name));
                    }
                    else
                    {
                        if (ObjectExists(file.SQLObjectName))
                            DropFunction(file.SQLObjectName);

                        ImportFromFile(BuildFileName(fileList.BaseDirectory, file.Name));
                    }
                }
                catch (Exception exc)
                {
                    errors++;
                    log.Error(string.Format("Error importing function {0}", file.SQLObjectName), exc);
                }
            }
            return errors;
        }

        /// <summary>
        /// Cleanly drops a stored procedure.
        /// </summary>
        /// <param name="name"></param>
        public void DropStoredProcedure(string name)
        {
            log.DebugFormat("Dropping procedure {0}", name);
            try
            {
                ExecuteSql(string.Format("DROP PROCEDURE [{0}]", EscapeIdentifier(name)));
            }
            catch (Exception)
            {
                log.WarnFormat("Error removing procedure {0}", name);
                throw;
            }
        }

        /// <summary>
        /// Cleanly drops a trigger.
        /// </summary>
        /// <param name="name"></param>
        public void DropTrigger(string name)
        {
            log.DebugFormat("Dropping trigger {0}", name);
            try
            {
                ExecuteSql(string.Format("DROP TRIGGER [{0}]", EscapeIdentifier(name)));
            }
            catch (Exception)
            {
                log.WarnFormat("Error removing trigger {0}", name);
                throw;
            }
        }

        /// <summary>
        /// Cleanly drops a view.
        /// </summary>
        /// <param name="name"></param>
        public void DropView(string name)
        {
            log.DebugFormat("Dropping view {0}", name);
            try
            {
                ExecuteSql(string.Format("DROP VIEW [{0}]", EscapeIdentifier(name)));
            }
            catch (Exception)
            {
                log.WarnFormat("Error removing view {0}", name);
                throw;
            }
        }

        /// <summary>
        /// Cleanly drops a function.
        /// </summary>
        /// <param name="name"></param>
        public void DropFunction(string name)
        {
            log.DebugFormat("Dropping function {0}", name);
            try
            {
                ExecuteSql(string.Format("DROP FUNCTION [{0}]", EscapeIdentifier(name)));
            }
            catch (Exception)
            {
                log.WarnFormat("Error removing function {0}", name);
                throw;
            }
        }

        public string DataDirectory { get; set; }
        public string ConnectionString { get; set; }

        /// <summary>
        /// Executes a non-query SQL statement.
        /// </summary>
        /// <param name="sql"></param>
        private void ExecuteSql(string sql)
        {
            // An empty batch, such as one between two consecutive GO lines, is skipped without
            // opening a connection.
            if (sql.Length <= 0)
                return;

            using (SqlConnection cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                try
                {
                    using (SqlCommand ccSQL = cn.CreateCommand())
                    {
                        ccSQL.CommandText = sql;
                        // A timeout of 0 lets the command run with no time limit.
                        ccSQL.CommandTimeout = 0;

                        try
                        {
                            ccSQL.ExecuteNonQuery();
                        }
                        catch (Exception exc)
                        {
                            log.Error("Error executing SQL", exc);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Doubles each closing bracket so the name can sit inside [ ]. For example, a]b becomes
        /// a]]b. A null name becomes an empty string.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            if (name == null)
                return string.Empty;

            return name.Replace("]", "]]");
        }

        private bool ObjectExists(string objectName)
        {
            return m_dbObjectHash.ContainsKey(objectName);
        }

        private string BuildFileName(string baseDirectory, string sqlFile)
        {
            // The parts are joined as plain text. For example, DataDirectory "data\" with
            // baseDirectory "procs" and file "a.sql" gives "data\procs\a.sql". DataDirectory
            // therefore needs its own trailing separator.
            return DataDirectory + baseDirectory + "\\" + sqlFile;
        }

        private void LoadSysObjects()
        {
            using (SqlConnection cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                try
                {
                    using (SqlCommand ccSQL = cn.CreateCommand())
                    {
                        ccSQL.CommandText = string.Format("SELECT distinct name, xtype FROM [{0}].dbo.sysobjects", EscapeIdentifier(cn.Database));
                        using (DbDataReader dr = ccSQL.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                // When a name repeats, the first xtype read is kept; later rows
                                // and names differing only by case are ignored.
                                if (!m_dbObjectHash.ContainsKey(dr.GetString(0)))
                                    m_dbObjectHash.Add(dr.GetString(0), dr.GetString(1));
                            }
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        private void LoadUserTypes()
        {
            using (SqlConnection cn = new SqlConnection(ConnectionString))
            {
                cn.Open();

                try
                {
                    using (SqlCommand ccSQL = cn.CreateCommand())
                    {
                        ccSQL.CommandText = string.Format("SELECT distinct name, user_type_id FROM sys.types", cn.Database);
                        using (DbDataReader dr = ccSQL.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                // Type names already loaded from sysobjects keep their sysobjects
                                // entry.
                                if (!m_dbObjectHash.ContainsKey(dr.GetString(0)))
                                    m_dbObjectHash.Add(dr.GetString(0), dr.GetValue(1).ToString());
                            }
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Clears the snapshot before reloading it, so that calling Setup again reflects the
        /// current database. Objects are loaded before types, which gives sysobjects entries
        /// priority.
        /// </summary>
        private void LoadObjects()
        {
            m_dbObjectHash.Clear();

            LoadSysObjects();
            LoadUserTypes();
        }
    }
}
