/*
 * Reads awards, employees and pay rates out of a WageEasy database file over OleDb. The connection
 * string is assembled from configuration by LoadConfig, which the constructor calls, so a missing
 * provider or file name fails at construction. Each query builds the string anew, opens its own
 * OleDbConnection, maps columns by ordinal and logs failures at two levels before rethrowing,
 * adding a hint about the file path. RetrieveEmployeeImportList reads employees joined to their
 * default phone, email, department and pay rate, skipping rows that lack an id, employee number or
 * first name. It then calls AddNonDefaultPayRates for each non-salaried record to add rates from
 * the employee's other departments.
 */
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Data.OleDb;

using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Imports.Employees.WageEasy;


namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// This class is used to get data from WageEasy.
    /// </summary>

    /// <summary>
    /// Obviously we need some sort of manager between the LorlaTor DB and the third party DB to obtain
    /// data that we otherwise wouldn't have access to.
    /// This manager is exclusively for Wage_Easy, if we were to plan for other third party location
    /// data in the future, I only assume we would need to update this.
    /// </summary>
    public class WageEasyDbManager : Interfaces.IWageEasyManager
    {
        #region Fields
        /// <summary>
        /// The logger for import logging. Contained in WageEasyDbManager,
        /// any logging inside a static class still writes to this logger,
        /// keeping the WageEasyImport.log file clean.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger("WageEasyImportLogger");

        /// <summary>
        /// Configuration.
        /// </summary>
        private IConfiguration _configuration;

        /// <summary>
        /// The data source which is the path and filename of the database file.
        /// </summary>
        private string _dataSource;

        /// <summary>
        /// Used for databases with a password.
        /// </summary>
        private string _databasePassword;

        /// <summary>
        /// The db provider, eg. jet, access, odbc
        /// </summary>
        private string _provider;
        #endregion _Fields

        #region Construction
        /// <summary>
        /// Initializes a new instance of the WageEasyDbManager class.
        /// </summary>
        public WageEasyDbManager(IConfiguration configuration)
        {
            // Because the constructor loads the configuration, an instance never exists without a
            // provider and data source. LoadConfig throws ArgumentException when either setting is
            // empty, and that exception escapes construction.
            _log.Debug("Constructing WageEasyDbManager");
            this._configuration = configuration;
            LoadConfig();
        }
        #endregion _Construction

        #region Properties
        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public string DataSource
        {
            // Holds the whole "Data Source=...;" clause built by LoadConfig, not the bare file
            // name. A caller setting it must supply the full clause with its trailing semicolon,
            // since ConnectionString concatenates the parts directly.
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        /// <summary>
        /// Gets or sets the database password.
        /// </summary>
        /// <value>The database password.</value>
        public string DatabasePassword
        {
            // Holds the full Jet password clause, or null when none was configured.
            // ConnectionString appends it as it is, and a null value adds nothing to the
            // concatenated string.
            get { return _databasePassword; }
            set { _databasePassword = value; }
        }

        /// <summary>
        /// Gets or sets the provider.
        /// </summary>
        /// <value>The provider.</value>
        public string Provider
        {
            // Holds the full "Provider=...;" clause. Setting it changes the provider for every
            // later query, because ConnectionString rebuilds the string from these fields on each
            // call.
            get { return _provider; }
            set { _provider = value; }
        }
        #endregion _Properties

        #region Public Methods
        /// <summary>
        /// Load the config file to obtain database location
        /// </summary>
        public void LoadConfig()
        {
            // When the setting is absent, the ACE OLE DB provider name is used, so only an
            // explicitly empty configured value reaches the exception below. The chosen name is
            // wrapped in the "Provider=" clause.
            string provider = _configuration.GetString(SiteSettingConfigSwitches.GenericImportDataProvider, "Microsoft.ACE.OLEDB.12.0;");
            if (provider != string.Empty)
            {
                _provider = string.Format("Provider={0};", provider);
            }
            else
            {
                _log.Error("LoadConfig: No provider specified");
                throw new ArgumentException("Provider is missing.");
            }

            // The file name has no fallback. An unset value therefore fails the empty check and
            // throws, with a message telling the user where to set the path.
            string fileName = _configuration.GetString(SiteSettingConfigSwitches.GenericImportFilename, string.Empty);
            if (fileName != string.Empty)
            {
                _dataSource = string.Format("Data Source={0};", fileName);
            }
            else
            {
                _log.Error("LoadConfig: No data source specified");
                throw new ArgumentException("Data source is missing. Please go to WageEasy Editor and set database path.");
            }

            // A non-empty password becomes the Jet password clause. Unlike the provider and file
            // name, an empty one is not an error: it is logged at info level and leaves
            // _databasePassword as it was, which is null on first load.
            string databasePassword = _configuration.GetString(SiteSettingConfigSwitches.GenericImportPassword, "<DATABASE_PASSWORD>");
            if (databasePassword != string.Empty)
            {
                _databasePassword = string.Format("Jet OLEDB:Database Password={0};", databasePassword);
            }
            else
            {
                _log.Info("No password has been specified.");
            }
        }

        /// <summary>
        /// Concatenate provider, data source, and database password to create a connection string.
        /// </summary>
        /// <returns></returns>
        public string ConnectionString()
        {
            // Joins the parts in a fixed order. With provider P, file F and password W, the result
            // is "Provider=P;Data Source=F;Persist Security Info=False;Jet OLEDB:Database
            // Password=W;". Each part carries its own trailing semicolon, so no separators are
            // added here.
            return _provider + _dataSource + "Persist Security Info=False;" + _databasePassword;
        }
        /// <summary>
        /// Retrieves a list of all WageEasy awards currently recorded in the database
        /// </summary>
        /// <returns></returns>
        public Collection<WageEasyAward> RetrieveAwardList()
        {
            _log.Debug("Retrieving WageEasy award list");
            // The connection string is built at the start of each call, so property changes made
            // before the call take effect.
            string connString = ConnectionString();
            Collection<WageEasyAward> wageEasyAwardList = new Collection<WageEasyAward>();
            try
            {
                // Get records from DataSource
                using (OleDbConnection conn = new OleDbConnection(connString))
                {
                    conn.Open();
                    try
                    {
                        using (OleDbCommand command = conn.CreateCommand())
                        {
                            // Reads only the key and description; the mapping ids stay unset on
                            // these awards. The returned collection has the type
                            // WageEasyAwardDbManager.LoadMappingDetails accepts to fill them in.
                            command.CommandText = "SELECT AwardKey, Description from  Todays_Awards";

                            using (OleDbDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    WageEasyAward wageEasyAward = new WageEasyAward();
                                    // Neither column is checked for DBNull here. A null key or
                                    // description therefore makes GetString throw, which aborts
                                    // the whole list through the catches below.
                                    wageEasyAward.WageEasyAwardKey = reader.GetString(0);
                                    wageEasyAward.Description = reader.GetString(1);

                                    wageEasyAwardList.Add(wageEasyAward);
                                }
                                // Returning inside the using blocks still disposes the reader and
                                // command and runs the finally that closes the connection.
                                return wageEasyAwardList;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The inner catch logs and rethrows, and the outer catch logs the same
                        // exception again with a path hint, so one query failure produces two
                        // warnings.
                        _log.Warn(e.Message, e);
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Also catches failures from conn.Open, such as a wrong file path or provider,
                // which happen before the inner try starts.
                _log.Warn(e.Message, e);
                _log.Info("Check the path to the WageEasy database file.");
                throw;
            }
        }

        /// <summary>
        /// Serial scan of WageEasy database to grab employee records, what did you expect?
        /// </summary>
        /// <returns>Collection of WageEasyEmployeeRecords</returns>
        public Collection<EmployeeWageEasyImportRecord> RetrieveEmployeeImportList()
        {
            _log.Debug("Retrieving WageEasy employee import list");
            string connString = ConnectionString();
            // Starts empty; only rows that pass the required-field checks below are added.
            Collection<EmployeeWageEasyImportRecord> wageEasyEmployeeRecords = new Collection<EmployeeWageEasyImportRecord>();
            
            try
            {
                using (OleDbConnection conn = new OleDbConnection(connString))
                {
                    conn.Open();

                    // Get basic attributes
                    try
                    {
                        using (OleDbCommand command = conn.CreateCommand())
                        {
                            // The ordinals read below depend on this select list: EmployeeNo is 0,
                            // Salaried is 20 and e.Id is last at 21. The LEFT JOINs keep employees
                            // that have no default phone, email, department, pay rate or
                            // department number, leaving those columns DBNull. The pay rate is
                            // joined through the default department's PayRateKey, so the amount
                            // read is that department's rate. Jet SQL needs each join nested in
                            // its own parentheses.
                            command.CommandText = @"SELECT e.EmployeeNo, e.Title, e.FirstName, e.LastName, e.Birthday, e.Gender, 
                                                    e.HomeAddress, e.HomeCity, e.HomeState, e.HomePostcode, 
                                                    ep.Phone, ep.Description, em.EmailAddress, e.EmploymentDate, 
                                                    e.TerminateDate, pp.Description, ed.PayRateKey, tp.Amount, e.AwardKey,
                                                    d.DeptNumber, e.Salaried, e.Id
                                                FROM ((((((Employee AS e 
                                                    LEFT JOIN (SELECT * FROM EmpPhone AS p WHERE p.Default = true) AS ep 
                                                    ON e.Id = ep.EmployeeId) 
                                                    LEFT JOIN (SELECT * FROM EmpEmail AS m WHERE m.Default = true) AS em 
                                                    ON e.Id = em.EmployeeId) 
                                                    LEFT JOIN PayPeriod AS pp 
                                                    ON e.PayPeriodId = pp.Id) 
                                                    LEFT JOIN (SELECT * FROM EmpDepart AS x WHERE x.DefaultDepartment = true) AS ed 
                                                    ON e.Id = ed.EmployeeId)
                                                    LEFT JOIN Todays_Payrates AS tp
                                                    ON ed.PayRateKey = tp.PayRateKey)
                                                    LEFT JOIN Department AS d
                                                    ON ed.DepartmentId = d.Id);";

                            using (OleDbDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    EmployeeWageEasyImportRecord wageEasyEmployeeRecord = new EmployeeWageEasyImportRecord();
                                    #region Employee Attributes

                                    // The id is checked first because AddNonDefaultPayRates later
                                    // looks up extra rates by it. A row without an id is logged
                                    // and skipped with continue and is never added.
                                    if (reader[21] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.Id = reader.GetInt32(21);
                                    }
                                    else
                                    {
                                        _log.Warn("EmployeeId is null");
                                        continue;
                                    }

                                    // A missing EmployeeNo also skips the row. Later warnings are
                                    // prefixed with this number, for example "[1234] Title is
                                    // null".
                                    if (reader[0] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.EmployeeNo = reader.GetString(0);
                                    }
                                    else
                                    {
                                        _log.Warn("EmployeeNo is null");
                                        continue;
                                    }

                                    // A missing title is only logged and leaves Title unset; the
                                    // row is still imported.
                                    if (reader[1] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.Title = reader.GetString(1);

                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] Title is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    // A missing first name skips the row, while a missing last
                                    // name below is only logged. A row dropped here has been
                                    // partly filled but is never added to the collection.
                                    if (reader[2] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.FirstName = reader.GetString(2);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] FirstName is null", wageEasyEmployeeRecord.EmployeeNo);
                                        continue;
                                    }

                                    if (reader[3] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.LastName = reader.GetString(3);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] LastName is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[4] != DBNull.Value)
                                    {
                                        // Date drops the time part, so a value carrying a 2 pm
                                        // time becomes midnight of the same day.
                                        wageEasyEmployeeRecord.Birthday = reader.GetDateTime(4).Date;
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] Birthday is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    // Gender drives a title fallback. When gender is present, only
                                    // an empty title is replaced, not a missing one: "M" in any
                                    // case gives "Mr" and anything else gives "Ms", so "m" gives
                                    // "Mr" and "F" gives "Ms". When gender is missing, an empty or
                                    // missing title becomes "Mr" and gender defaults to "M".
                                    if (reader[5] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.Gender = reader.GetString(5);
                                        if (wageEasyEmployeeRecord.Title == string.Empty)
                                        {
                                            wageEasyEmployeeRecord.Title = wageEasyEmployeeRecord.Gender.ToUpper() == "M" ? "Mr" : "Ms";
                                        }
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(wageEasyEmployeeRecord.Title))
                                        {
                                            wageEasyEmployeeRecord.Title = "Mr";
                                        }

                                        wageEasyEmployeeRecord.Gender = "M";

                                        _log.WarnFormat("[{0}] Gender is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    #endregion

                                    #region Home Address

                                    // The address, phone and email fields are optional. Each
                                    // DBNull is logged with the employee number and leaves its
                                    // property unset.
                                    if (reader[6] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.HomeAddress = reader.GetString(6);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] HomeAddress is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[7] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.HomeCity = reader.GetString(7);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] HomeCity is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[8] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.HomeState = reader.GetString(8);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] HomeState is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[9] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.HomePostcode = reader.GetString(9);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] HomePostcode is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    // The phone and its description come only from the employee's
                                    // default phone row, per the join above, and the email comes
                                    // only from the default email row.
                                    if (reader[10] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.Phone = reader.GetString(10);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] Phone is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[11] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.PhoneDescription = reader.GetString(11);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] PhoneDescription is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[12] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.EmailAddress = reader.GetString(12);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] EmailAddress is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    #endregion

                                    #region EmploymentDetails

                                    if (reader[13] != DBNull.Value)
                                    {
                                        // The employment and termination dates are truncated to
                                        // the day like Birthday. A missing one is logged and left
                                        // unset.
                                        wageEasyEmployeeRecord.EmploymentDate = reader.GetDateTime(13).Date;
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] EmploymentDate is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[14] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.TerminateDate = reader.GetDateTime(14).Date;
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] TerminateDate is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[15] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.PayPeriodDescription = reader.GetString(15);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] PayPeriodDescription is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    // Key and amount are taken together: both must be present, or
                                    // neither is recorded. The amount arrives as a double and is
                                    // converted to decimal, so 25.5 becomes 25.5m. The default
                                    // department's key and amount are the first entry added to
                                    // this record's PayRateKey map.
                                    if (reader[16] != DBNull.Value && reader[17] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.PayRateAmount = (decimal)reader.GetDouble(17);

                                        wageEasyEmployeeRecord.PayRateKey.Add(
                                            reader.GetString(16),
                                            wageEasyEmployeeRecord.PayRateAmount
                                        );

                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] PayRateKey or PayRateAmount is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    if (reader[18] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.AwardKey = reader.GetString(18);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] AwardKey is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    // The department number comes from the Department row linked
                                    // to the default department; with no default department this
                                    // column is DBNull.
                                    if (reader[19] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.DepartmentNo = reader.GetString(19);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] DepartmentNo is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    // A missing Salaried flag leaves IsSalaried at the record's
                                    // own default. That value decides below whether extra pay
                                    // rates are looked up.
                                    if (reader[20] != DBNull.Value)
                                    {
                                        wageEasyEmployeeRecord.IsSalaried = reader.GetBoolean(20);
                                    }
                                    else
                                    {
                                        _log.WarnFormat("[{0}] IsSalaried is null", wageEasyEmployeeRecord.EmployeeNo);
                                    }

                                    #endregion

                                    // Only rows that passed the id, employee number and first name
                                    // checks reach this point.
                                    wageEasyEmployeeRecords.Add(wageEasyEmployeeRecord);
                                }
                                // Get PayRates
                                foreach (EmployeeWageEasyImportRecord employeeRecord in wageEasyEmployeeRecords)
                                {
                                    // This second pass runs after every row has been read, while
                                    // the reader is still open. Each non-salaried record triggers
                                    // AddNonDefaultPayRates, which opens its own connection and
                                    // query, so the cost grows with the number of non-salaried
                                    // employees.
                                    if (employeeRecord.IsSalaried == false)
                                    {
                                        // Get extra pay rates
                                        AddNonDefaultPayRates(employeeRecord);
                                    }
                                }

                                // Returned from inside the using blocks, so the reader, command
                                // and connection are released first.
                                return wageEasyEmployeeRecords;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure anywhere in the read or the pay rate pass is logged here,
                        // rethrown and logged again by the outer catch. No partial collection is
                        // returned.
                        _log.Warn(e.Message, e);
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Also covers a failure to open the connection, which happens before the inner
                // try.
                _log.Warn(e.Message, e);
                _log.Info("Check the path to the WageEasy database file.");
                throw;
            }
        }

        /// <summary>
        /// Serial scan of WageEasy database to grab Pay Rate records, what did you expect?
        /// </summary>
        /// <returns>Collection of WageEasyEmployeeRecords</returns>
        public Collection<WageEasyPayRate> RetrieveWageWasyPayRateList()
        {
            _log.Debug("Retrieving WageEasy pay rate list");
            string connString = ConnectionString();
            // Each row of the pay rate table becomes one entry here, whatever columns it is
            // missing.
            Collection<WageEasyPayRate> wageEasyPayRates = new Collection<WageEasyPayRate>();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(connString))
                {
                    conn.Open();
                    try
                    {
                        using (OleDbCommand command = conn.CreateCommand())
                        {
                            command.CommandText = @"SELECT PayRateKey, EffectiveDate, DisplayDate, 
                                                CreationDate, Description, Amount 
                                                FROM  Todays_Payrates";

                            using (OleDbDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    WageEasyPayRate wageEasyPayRate = new WageEasyPayRate();
                                    // Unlike the employee import, nulls never skip a row. Each
                                    // missing column is logged without any identifying key and
                                    // left unset, so even a row with no PayRateKey is added.
                                    if (reader[0] != DBNull.Value)
                                    {
                                        wageEasyPayRate.PayRateKey = reader.GetString(0);
                                    }
                                    else
                                    {
                                        _log.Warn("PayRateKey is null");
                                    }

                                    if (reader[1] != DBNull.Value)
                                    {
                                        // These dates keep their time part; unlike the employee
                                        // dates, there is no Date truncation here.
                                        wageEasyPayRate.EffectiveDate = reader.GetDateTime(1);
                                    }
                                    else
                                    {
                                        _log.Warn("EffectiveDate is null");
                                    }

                                    if (reader[2] != DBNull.Value)
                                    {
                                        wageEasyPayRate.DisplayDate = reader.GetDateTime(2);
                                    }
                                    else
                                    {
                                        _log.Warn("DisplayDate is null");
                                    }

                                    if (reader[3] != DBNull.Value)
                                    {
                                        wageEasyPayRate.CreationDate = reader.GetDateTime(3);
                                    }
                                    else
                                    {
                                        _log.Warn("CreationDate is null");
                                    }

                                    if (reader[4] != DBNull.Value)
                                    {
                                        wageEasyPayRate.Description = reader.GetString(4);
                                    }
                                    else
                                    {
                                        _log.Warn("Description is null");
                                    }

                                    if (reader[5] != DBNull.Value)
                                    {
                                        // Amount is read as a double and converted to decimal, as
                                        // in the employee import.
                                        wageEasyPayRate.Amount = (decimal)reader.GetDouble(5);
                                    }
                                    else
                                    {
                                        _log.Warn("Amount is null");
                                    }

                                    wageEasyPayRates.Add(wageEasyPayRate);
                                }

                                // An empty table yields an empty collection rather than null.
                                return wageEasyPayRates;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Warn(e.Message, e);
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                _log.Warn(e.Message, e);
                _log.Info("Check the path to the WageEasy database file.");
                throw;
            }
        }

        /// <summary>
        /// Retrieves a WageEasyPayRate that matches the specified Pay Rate Key.
        /// </summary>
        /// <param name="payRateKey">Pay Rate Key.</param>
        /// <returns></returns>
        public WageEasyPayRate Retrieve(string payRateKey)
        {
            _log.Debug("Retrieving WageEasy pay rate");
            string connString = ConnectionString();
            // Stays null when no row matches the key, so the caller gets null rather than an
            // exception.
            WageEasyPayRate wageEasyPayRate = null;
            try
            {
                using (OleDbConnection conn = new OleDbConnection(connString))
                {
                    conn.Open();
                    try
                    {
                        using (OleDbCommand command = conn.CreateCommand())
                        {
                            // The key is the filter, so it is not selected; the result's
                            // PayRateKey is set from the argument instead. The ordinals here
                            // therefore start at EffectiveDate, one lower than in
                            // RetrieveWageWasyPayRateList.
                            command.CommandText = @"SELECT EffectiveDate, DisplayDate, CreationDate, Description, Amount 
                                                FROM Todays_Payrates
                                                WHERE PayRateKey=@PayRateKey";

                            // OleDb binds parameters by position, so the single value added fills
                            // the one placeholder in the query. It is typed as a Unicode string of
                            // size 20.
                            command.Parameters.Add("@PayRateKey", OleDbType.VarWChar, 20).Value = payRateKey;

                            using (OleDbDataReader reader = command.ExecuteReader())
                            {
                                // Only the first matching row is read; any further rows with the
                                // same key are ignored.
                                if (reader.Read())
                                {
                                    wageEasyPayRate = new WageEasyPayRate();
                                    wageEasyPayRate.PayRateKey = payRateKey;

                                    if (reader[0] != DBNull.Value)
                                    {
                                        wageEasyPayRate.EffectiveDate = reader.GetDateTime(0);
                                    }
                                    else
                                    {
                                        _log.Warn("EffectiveDate is null");
                                    }

                                    if (reader[1] != DBNull.Value)
                                    {
                                        wageEasyPayRate.DisplayDate = reader.GetDateTime(1);
                                    }
                                    else
                                    {
                                        _log.Warn("DisplayDate is null");
                                    }

                                    if (reader[2] != DBNull.Value)
                                    {
                                        wageEasyPayRate.CreationDate = reader.GetDateTime(2);
                                    }
                                    else
                                    {
                                        _log.Warn("CreationDate is null");
                                    }

                                    if (reader[3] != DBNull.Value)
                                    {
                                        wageEasyPayRate.Description = reader.GetString(3);
                                    }
                                    else
                                    {
                                        _log.Warn("Description is null");
                                    }

                                    if (reader[4] != DBNull.Value)
                                    {
                                        wageEasyPayRate.Amount = (decimal)reader.GetDouble(4);
                                    }
                                    else
                                    {
                                        _log.Warn("Amount is null");
                                    }
                                }
                                return wageEasyPayRate;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Warn(e.Message, e);
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                _log.Warn(e.Message, e);
                _log.Info("Check the path to the WageEasy database file.");
                throw;
            }
        }

        /// <summary>
        /// Adds non-default pay rates to WageEasyEmployeeRecord PayRateKey dictionary.
        /// </summary>
        /// <param name="employeeRecord">Employee record.</param>
        private void AddNonDefaultPayRates(EmployeeWageEasyImportRecord employeeRecord)
        {
            // Runs a separate connection and query for one employee, adding the key and amount of
            // each pay rate linked to that employee's non-default departments to the record's
            // PayRateKey map.
            _log.Debug("Checking for non default WageEasy pay rates");
            string connString = ConnectionString();

            try
            {
                using (OleDbConnection conn = new OleDbConnection(connString))
                {
                    conn.Open();
                    try
                    {
                        using (OleDbCommand command = conn.CreateCommand())
                        {
                            // The WHERE conditions on ed columns drop any pay rate that has no
                            // matching EmpDepart row. Only rates tied to this employee's
                            // non-default departments come back.
                            command.CommandText = @"SELECT tp.PayRateKey, tp.Amount
                                                FROM (Todays_Payrates tp
                                                LEFT JOIN EmpDepart ed
                                                ON tp.PayRateKey = ed.PayRateKey)
                                                WHERE ed.EmployeeId = @EmployeeId
                                                AND ed.DefaultDepartment = false;";

                            // The employee id is passed in its string form and bound by position
                            // to the one placeholder, not by its name.
                            command.Parameters.Add(new OleDbParameter("@EmployeeId", Convert.ToString(employeeRecord.Id)));

                            using (OleDbDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    if (reader[0] != DBNull.Value && reader[1] != DBNull.Value)
                                    {
                                        // Keeps the first amount seen for a key and skips repeats.
                                        // This covers a non-default department that shares the
                                        // default department's rate, or two that share one. For
                                        // example, with "R1" already present from the default
                                        // department, rows "R1" and "R2" add only "R2".
                                        if (!employeeRecord.PayRateKey.ContainsKey(reader.GetString(0)))
                                        {
                                            employeeRecord.PayRateKey.Add(reader.GetString(0), (decimal)reader.GetDouble(1));
                                        }
                                    }
                                    else
                                    {
                                        // A row missing its key or amount is logged and skipped,
                                        // and the loop moves on to the next row.
                                        _log.Warn("Pay rate key or amount is null");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // This catch does not rethrow. The record keeps only the rates it had, a
                        // warning names the employee, and the import carries on to the next
                        // record.
                        _log.WarnFormat("Error adding extra pay rate [{0}] {1}, {2}: {3}", employeeRecord.EmployeeNo, employeeRecord.LastName, employeeRecord.FirstName, e.Message);
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Only failures outside the inner try reach here, chiefly opening the connection.
                // They are rethrown, which aborts the whole employee import through its catches.
                _log.Warn(e.Message, e);
                _log.Info("Check the path to the WageEasy database file.");
                throw;
            }
        }

        #endregion _Public Methods
    }
}
