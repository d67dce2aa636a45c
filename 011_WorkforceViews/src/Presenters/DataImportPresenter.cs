/*
 * Drives the generic import dialog for employee records and the companion dialog where the
 * database query for the import is edited. Display and PromptForSql attach the presenter to their
 * view and fill it from the site configuration. They detach it in a finally block once the view's
 * Display returns. The setters copy each choice into the shared GenericImportType, store it in
 * configuration unless mInitialising is set, and push it back to the view. Load hands that import
 * type to a factory-built importer and fills the grid. Save converts each record to an Employee
 * and inserts or updates it inside one transaction, then leaves only the failed rows in the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Transactions;

using RENDALOR.Database.Core;
using log4net;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Imports;
using Workforce.LorlaTor.Services.Imports.Employees;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Data-layer logic for the <c>DataImportView</c>'s MVP architecture.
    /// </summary>
    public class DataImportPresenter : IDisposable
    {
        /// <summary>
        /// Shared by all instances; it records import and save failures and the summary of each
        /// save.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DataImportPresenter));
        private IDataImportView mView;
        private IDirectDataImportSQLView mSQLView;

        /// <summary>
        /// Current import choices (record type, source code and filename); the setters write it,
        /// and Load, Save and the alias list read it to decide what to do.
        /// </summary>
        private GenericImportType mImportType;
        private IPayrollIdentification mPayrollIdentification;
        private IConfiguration mConfig;

        private IEmployeeManager mEmployeeManager;
        private IEmployeeCodeManager mEmployeeCodeManager;
        private ICalendarManager mCalendarManager;

        private string mSQL;
        /// <summary>
        /// Records from the last Load, or after a Save only those that failed. It starts as an
        /// empty list so it can be enumerated before any import.
        /// </summary>
        private IEnumerable<EmployeeImportRecord> mEmployees;

        // to bar ongoing saves from physically saving config settings, ensures that
        // settings which are loaded from config files are not duly saved back into config
        private bool mInitialising;

        /// <summary>
        /// Constructor -- presenter must be constructed with a view.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="sqlView"></param>
        /// <param name="configuration"></param>
        public DataImportPresenter(IDataImportView view, 
            IDirectDataImportSQLView sqlView, 
            IPayrollIdentification payrollIdentification,
            IConfiguration configuration,
            IEmployeeManager employeeManager,
            IEmployeeCodeManager employeeCodeManager,
            ICalendarManager calendarManager)
        {
            // Every dependency is required, so a missing one fails at construction instead of at
            // first use.
            if (view == null) throw new ArgumentNullException("view");
            if (sqlView == null) throw new ArgumentNullException("sqlView");
            if (payrollIdentification == null) throw new ArgumentNullException("payrollIdentification");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            if (employeeCodeManager == null) throw new ArgumentNullException("employeeCodeManager");
            if (calendarManager == null) throw new ArgumentNullException("calendarManager");

            mView = view;
            mSQLView = sqlView;
            mPayrollIdentification = payrollIdentification;
            mConfig = configuration;
            mEmployeeManager = employeeManager;
            mEmployeeCodeManager = employeeCodeManager;
            // The code manager receives the payroll application id here, before any Save can call
            // UpdateCode on it.
            mEmployeeCodeManager.ApplicationId = mPayrollIdentification.ApplicationId;
            mCalendarManager = calendarManager;
            mInitialising = false;

            mImportType = new GenericImportType();
            mSQL = string.Empty;
            mEmployees = new List<EmployeeImportRecord>();
        }

        /// <summary>
        /// Presents a data import dialog.
        /// </summary>
        public void Display()
        {
            // Attaching first lets the view call back into this presenter while it loads and
            // displays; the outer finally detaches it even if loading throws.
            mView.AttachPresenter(this);
            try
            {
                // While this flag is true, SetRecordType, SetImportTypeCode and SetFilename update
                // state and view without writing the same values back to configuration.
                mInitialising = true;
                mView.BeginUpdate();
                try
                {
                    mView.LoadControls();
                    LoadConfig();
                    // Cleared after loading so values applied from configuration do not count as
                    // unsaved changes.
                    mView.RequiresSave = false;
                }
                finally
                {
                    mView.EndUpdate();
                    // Reset in the finally so a failure in LoadConfig cannot stop later user
                    // choices from being stored.
                    mInitialising = false;
                }
                // Runs only after setup has finished and the view's updates have resumed.
                mView.Display();
            }
            finally
            {
                mView.RemovePresenter();
            }
        }

        public void PromptForSql()
        {
            mSQLView.AttachPresenter(this);
            try
            {
                // The query text is loaded before the alias list, which depends on the record type
                // already held in mImportType.
                LoadSQLFromConfig();
                LoadColumnAliases();
                mSQLView.RequiresSave = false;
                mSQLView.Display();
            }
            finally
            {
                mSQLView.RemovePresenter();
            }
        }

        public void Load()
        {
            // Only the Employee record type has an import path here; any other type does nothing.
            if (mImportType.RecordType == GenericImportRecordType.Employee) LoadEmployees();
        }

        public void Save()
        {
            // Only the Employee record type is saved; any other type does nothing.
            if (mImportType.RecordType == GenericImportRecordType.Employee) SaveEmployees();
        }

        public void SaveSQL()
        {
            // An empty query removes the setting instead of storing a blank one, and any other
            // value replaces the stored query.
            if (string.IsNullOrEmpty(mSQL)) mConfig.ClearProperty(SiteSettingConfigSwitches.GenericImportDatabaseSQL);
            else mConfig.SetProperty(SiteSettingConfigSwitches.GenericImportDatabaseSQL, mSQL);
            ((WorkforceDatabaseConfiguration)mConfig).Save();
            // The query has been written to storage, so the SQL view has nothing left to save.
            mSQLView.RequiresSave = false;
        }

        #region " Properties/Events "
        /// <summary>
        /// Retrieves list of import record types.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<string, GenericImportRecordType>> RetrieveImportRecordTypes()
        {
            // Builds display name and value pairs for the record type picker; enum values that the
            // converter renders as null or empty are left out.
            List<KeyValuePair<string, GenericImportRecordType>> list = new List<KeyValuePair<string, GenericImportRecordType>>();
            GenericImportRecordTypeStringConverter converter = new GenericImportRecordTypeStringConverter();
            string s;
            foreach (GenericImportRecordType t in Enum.GetValues(typeof(GenericImportRecordType)))
            {
                s = converter.ConvertToString(t);
                if (!string.IsNullOrEmpty(s))
                {
                    KeyValuePair<string, GenericImportRecordType> kvp = new KeyValuePair<string, GenericImportRecordType>(s, t);
                    list.Add(kvp);
                }
            }
            return list;
        }

        /// <summary>
        /// Retrieves list of import type codes.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<string, GenericImportTypeCode>> RetrieveImportTypeCodes()
        {
            // Same pattern as the record types: every code the converter gives a non-empty name
            // becomes a pair for the source picker.
            List<KeyValuePair<string, GenericImportTypeCode>> list = new List<KeyValuePair<string, GenericImportTypeCode>>();
            GenericImportTypeCodeStringConverter converter = new GenericImportTypeCodeStringConverter();
            string s;
            foreach (GenericImportTypeCode t in Enum.GetValues(typeof(GenericImportTypeCode)))
            {
                s = converter.ConvertToString(t);
                if (!string.IsNullOrEmpty(s))
                {
                    KeyValuePair<string, GenericImportTypeCode> kvp = new KeyValuePair<string, GenericImportTypeCode>(s, t);
                    list.Add(kvp);
                }
            }
            return list;
        }

        /// <summary>
        /// Sets import Type.
        /// </summary>
        /// <param name="recordType"></param>
        public void SetRecordType(GenericImportRecordType recordType)
        {
            // Setting the same value again does nothing: there is no configuration write and no
            // view update.
            if (mImportType.RecordType != recordType)
            {
                mImportType.RecordType = recordType;
                if (!mInitialising)
                {
                    // Stored as the enum's int value; LoadConfig casts it back, with None as the
                    // default.
                    mConfig.SetProperty(SiteSettingConfigSwitches.GenericImportRecordType, (int)recordType);
                    ((WorkforceDatabaseConfiguration)mConfig).Save();
                }
                // The view is set after the state, so it shows the value now in effect, including
                // values applied by LoadConfig.
                mView.RecordType = recordType;
            }
        }

        /// <summary>
        /// Sets resource to import from.
        /// </summary>
        /// <param name="code"></param>
        public void SetImportTypeCode(GenericImportTypeCode code)
        {
            // Same pattern as SetRecordType: only a real change updates state, configuration and
            // view.
            if (mImportType.Code != code)
            {
                mImportType.Code = code;
                if (!mInitialising)
                {
                    // Stored as an int and read back by LoadConfig with None as the default.
                    mConfig.SetProperty(SiteSettingConfigSwitches.GenericImportTypeCode, (int)code);
                    ((WorkforceDatabaseConfiguration)mConfig).Save();
                }
                mView.Code = code;
            }
        }

        /// <summary>
        /// Sets filename to import from.
        /// </summary>
        /// <param name="filename"></param>
        public void SetFilename(string filename)
        {
            // Compared by string equality, so even a change of letter case counts as a change and
            // is stored.
            if (mImportType.Filename != filename)
            {
                mImportType.Filename = filename;
                if (!mInitialising)
                {
                    mConfig.SetProperty(SiteSettingConfigSwitches.GenericImportFilename, filename);
                    ((WorkforceDatabaseConfiguration)mConfig).Save();
                }
                mView.Filename = filename;
            }
        }

        /// <summary>
        /// Gets or sets database SQL command.
        /// </summary>
        public string SQL
        {
            get
            {
                // While no query has been set in this session, the stored query is returned
                // instead; an empty value set here therefore reads back as the stored one.
                if (string.IsNullOrEmpty(mSQL)) return mConfig.GetString(SiteSettingConfigSwitches.GenericImportDatabaseSQL);
                else return mSQL;
            }
            set
            {
                // The SQL view is told only about real changes.
                if (mSQL != value)
                {
                    mSQL = value;
                    mSQLView.SQL = mSQL;
                }
            }
        }
        #endregion

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            // Disposes both views given to this presenter; they cannot be used after this.
            if (mView != null) mView.Dispose();
            if (mSQLView != null) mSQLView.Dispose();
        }

        #region " Private functions "
        private void LoadConfig()
        {
            // A missing setting reads as None, which is not applied, so the current record type
            // stays as it is.
            GenericImportRecordType importRecordType = (GenericImportRecordType)mConfig.GetInt(SiteSettingConfigSwitches.GenericImportRecordType, (int)GenericImportRecordType.None);
            if (importRecordType != GenericImportRecordType.None) SetRecordType(importRecordType);

            GenericImportTypeCode importCode = (GenericImportTypeCode)mConfig.GetInt(SiteSettingConfigSwitches.GenericImportTypeCode, (int)GenericImportTypeCode.None);
            if (importCode != GenericImportTypeCode.None) SetImportTypeCode(importCode);

            string importFilename = mConfig.GetString(SiteSettingConfigSwitches.GenericImportFilename, string.Empty);
            // Unlike the two enum settings, the filename is applied even when it is empty.
            SetFilename(importFilename);
        }

        private void LoadSQLFromConfig()
        {
            string sql = mConfig.GetString(SiteSettingConfigSwitches.GenericImportDatabaseSQL);
            // A missing setting becomes an empty query; assigning through the SQL setter also
            // passes it to the SQL view.
            if (sql == null) SQL = string.Empty;
            else SQL = sql;
        }

        /// <summary>
        /// Utilises an <c>EmployeeStreamImporter</c> that retrieves the employee record via a stream. <br></br><br></br>
        /// Upon successful import, populates the <c>mEmployees</c> object.
        /// </summary>
        private void LoadEmployees()
        {
            try
            {
                // The factory picks the importer from mImportType; a null result leaves the
                // current records and grid untouched.
                EmployeeStreamImporter importer = GenericImportFactory.GetEmployeeImporter(mImportType);
                if (importer != null)
                {
                    mEmployees = importer.Import();
                    LoadEmployeeView();
                    // Freshly imported records are not yet stored, so the view is marked as
                    // needing a save.
                    mView.RequiresSave = true;
                }
            }
            catch (Exception eX)
            {
                // Any failure in import or grid filling is logged in full, while the user sees
                // only a general message.
                log.Error("Error occurred in LoadEmployees:", eX);
                mView.DisplayError("Error occurred during import -- Please check log files for more information.", "Error");
            }
        }

        private void LoadEmployeeView()
        {
            mView.BeginUpdate();
            try
            {
                // The grid is rebuilt from scratch each time, so the same method serves after an
                // import and after a save.
                mView.InitialiseEmployeeImportGrid();
                foreach (EmployeeImportRecord employee in mEmployees) 
                {
                    // Counts every record with this employee code, including the record itself, so
                    // a count above one flags each copy. With codes A, A, B, both A rows are
                    // marked and B is not. This scans the whole list once per record.
                    if (mEmployees.Count(o => o.EmployeeCode == employee.EmployeeCode) > 1)
                    {
                        // Appends on a new line after any message already present; with no earlier
                        // message it is just Duplicate record.
                        employee.ErrorMessage = string.Format("{0}{1}{2}", employee.ErrorMessage, (string.IsNullOrEmpty(employee.ErrorMessage) ? string.Empty : "\r\n"), "Duplicate record");
                    }
                    mView.AddEmployeeImportRecord(employee);
                }
            }
            finally
            {
                mView.EndUpdate();
            }
        }

        private void SaveEmployees()
        {
            int numInserted = 0;
            int numUpdated = 0;
            int numFailed = 0;
            // Read once and used for every record when standard working weeks are created or
            // checked.
            int standardWeekCount = mConfig.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount);

            // All inserts and updates share one transaction, which commits only if the loop
            // finishes. An EmployeeImportException only counts its record as failed and the rest
            // still commit, while any other exception is rethrown and nothing commits.
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                // The converter is resolved from the IoC container once per save and reused for
                // every record.
                EmployeeConverter converter = IoC.Resolve<EmployeeConverter>();
                List<Employee> resultEmployees = new List<Employee>();
                foreach (EmployeeImportRecord record in mEmployees)
                {
                    // Clears messages from the import, including Duplicate record flags, so
                    // afterwards a message means this save failed for that record.
                    record.ErrorMessage = string.Empty;
                    try
                    {
                        Employee employee = converter.Convert(record);
                        // An empty Id is treated as a new employee and inserted; any other Id is
                        // updated in place.
                        if (employee.Id == Guid.Empty)
                        {
                            // The classification, week, area and code calls after this pass
                            // employee.Id, so Create runs first.
                            mEmployeeManager.Create(employee);
                            foreach (EmployeeTypeClassification classification in employee.EmployeeTypeClassification)
                                mEmployeeManager.AddEmployeeClassification(employee.Id, classification);
                            // New employees always get InitialiseStandardWorkingWeek, while
                            // updates go through UpdateStandardWorkingWeek, which checks the work
                            // type.
                            mCalendarManager.InitialiseStandardWorkingWeek(employee, standardWeekCount);
                            foreach (Guid area in employee.EmployeeArea)
                            {
                                mEmployeeManager.AddEmployeeArea(employee.Id, area);
                            }
                            // Only the insert path sets the payroll code; updates leave it
                            // unchanged here.
                            mEmployeeCodeManager.UpdateCode(employee.Id, employee.PayrollCode);
                            numInserted++;
                        }
                        else
                        {
                            mEmployeeManager.Update(employee.Id, employee);
                            // Classifications are reconciled against the stored ones rather than
                            // simply added, so removed ones also move non-completed rosters.
                            UpdateEmployeeClassifications(employee);
                            UpdateStandardWorkingWeek(employee, standardWeekCount);
                            // Areas are replaced, not merged: all existing links are deleted and
                            // the converted list is added back.
                            mEmployeeManager.DeleteEmployeeAreas(employee.Id);
                            foreach (Guid area in employee.EmployeeArea)
                            {
                                mEmployeeManager.AddEmployeeArea(employee.Id, area);
                            }
                            numUpdated++;
                        }
                    }
                    catch (EmployeeImportException eiX)
                    {
                        // The message stays on the record, so the failed row remains in the grid
                        // after the save.
                        record.ErrorMessage = eiX.Message;
                        log.Error("Error occurred in SaveEmployees:", eiX);
                        numFailed++;
                    }
                    catch (Exception eX)
                    {
                        log.Error("Error occurred in SaveEmployees:", eX);
                        // Rethrowing leaves the scope without Complete, so the whole transaction
                        // rolls back and no summary is shown.
                        throw;
                    }
                }
                scope.Complete();
            }

            // Plural endings follow the counts: 1 gives "record", while 0 or 2 give "records".
            string result = string.Format("Inserted {0} new employee record{1} and updated {2} existing employee record{3}.",
                numInserted, (numInserted == 1 ? string.Empty : "s"), numUpdated, (numUpdated == 1 ? string.Empty : "s"));
            if (numFailed > 0) result += string.Format("\r\n\r\nPlease note that {0} record{1} failed to import due to an error.", numFailed, (numFailed == 1 ? string.Empty : "s"));
            // Line breaks become spaces so the log entry stays on one line.
            log.DebugFormat("Results: {0}", result.Replace("\r\n", " "));
            mView.DisplayMessage(result, "Results");

            // Keeps only the rows that failed in this save. The grid is rebuilt from them, and
            // RequiresSave stays true while any remain.
            mEmployees = mEmployees.Where(o => !string.IsNullOrEmpty(o.ErrorMessage));
            LoadEmployeeView();
            mView.RequiresSave = mEmployees.Count() > 0;
        }

        /// <summary>
        /// Updates employee's standard work week. Removes out-of-bounds standard work week records and initialises non-existing standard work week records.
        /// </summary>
        /// <param name="employee"></param>
        private void UpdateStandardWorkingWeek(Employee employee, int standardWeekCount)
        {
            // A null employee leaves the standard week untouched.
            if (employee == null) return;

            // For work types that need a standard working week, it is re-initialised only when the
            // employee's EmployeeStandardWeek count differs from standardWeekCount. Otherwise the
            // stored week is deleted.
            if (employee.WorkType.RequiresStandardWorkingWeek)
            {
                if (employee.EmployeeStandardWeek.Count != standardWeekCount)
                {
                    mCalendarManager.InitialiseStandardWorkingWeek(employee, standardWeekCount);
                }
            }
            else
                mCalendarManager.DeleteStandardWeek(employee.Id);
        }

        /// <summary>
        /// Updates an employee's classifications. 
        /// </summary>
        /// <param name="employee"></param>
        private void UpdateEmployeeClassifications(Employee employee)
        {
            if (employee == null) return;

            // The stored employee and its stored classifications are read before any change, so
            // they can be compared with the imported ones.
            Employee fullEmployee = mEmployeeManager.Retrieve(employee.Id);
            Collection<EmployeeTypeClassification> classifications = mEmployeeManager.RetrieveEmployeeClassifications(employee.Id);
            if (fullEmployee != null)
            {
                // The stored classifications are added to the stored employee before its
                // DefaultClassification is read.
                fullEmployee.EmployeeTypeClassification.AddRange(classifications);
                // The default changes only when both sides have one and their wage classification
                // ids differ.
                if (fullEmployee.DefaultClassification != null && employee.DefaultClassification != null
                    && fullEmployee.DefaultClassification.WageClassification.Id != employee.DefaultClassification.WageClassification.Id)
                    mEmployeeManager.ChangeEmployeeTypeClassification(employee.Id, fullEmployee.DefaultClassification, employee.DefaultClassification);
            }

            // removes the employee classifications that do not match
            List<EmployeeTypeClassification> removedClassifications = new List<EmployeeTypeClassification>();  // to prevent future rounds of insertion
            // Classifications are matched by wage classification id. Stored ones missing from the
            // import are removed and remembered, and matched ones are updated with the imported
            // values.
            foreach (EmployeeTypeClassification classification in classifications)
            {
                EmployeeTypeClassification match = employee.EmployeeTypeClassification.FirstOrDefault(o => o.WageClassification.Id == classification.WageClassification.Id);
                if (match == null)
                {
                    mEmployeeManager.RemoveEmployeeClassification(employee.Id, classification);
                    removedClassifications.Add(classification);
                }
                else mEmployeeManager.UpdateEmployeeClassification(employee.Id, match);
            }

            // inserts additional employee classifications
            foreach (EmployeeTypeClassification classification in employee.EmployeeTypeClassification)
            {
                // Imported classifications with no stored match are added, unless
                // HasClassification reports that the employee already has one.
                EmployeeTypeClassification match = classifications.FirstOrDefault(o => o.WageClassification.Id == classification.WageClassification.Id);
                if (match == null)
                {
                    if (!mEmployeeManager.HasClassification(employee.Id, classification)) mEmployeeManager.AddEmployeeClassification(employee.Id, classification);
                }
            }

            // Non-completed rosters that used a removed classification move to the imported
            // default; without a default they stay as they are.
            if (employee.DefaultClassification != null) // changes classification in non-complete rostered records
            {
                foreach (EmployeeTypeClassification classification in removedClassifications)
                {
                    log.DebugFormat("Update non-completed rosters for employee {0} with classification {1} to their default classification {2}",
                        employee.Id, classification.WageClassification.Id, employee.DefaultClassification.WageClassification.Id);

                    mEmployeeManager.UpdateNonCompletedRostersToNewClassification(employee.Id, classification, employee.DefaultClassification);
                }
            }
        }
        #endregion

        private void LoadColumnAliases()
        {
            // Only employee imports have an alias list; for other types the list is left as it
            // was.
            if (mImportType.RecordType == GenericImportRecordType.Employee) LoadEmployeeColumnAliases();
        }

        private void LoadEmployeeColumnAliases()
        {
            // The list is cleared first so repeated prompts do not add the aliases twice.
            mSQLView.ClearColumnAliasList();
            mSQLView.AddColumnAlias("ADDRESS1");
            mSQLView.AddColumnAlias("ADDRESS2");
            mSQLView.AddColumnAlias("CALENDAR");
            mSQLView.AddColumnAlias("COMMENTS");
            mSQLView.AddColumnAlias("CONTACTNAME");
            mSQLView.AddColumnAlias("CONTACTPHONE");
            mSQLView.AddColumnAlias("DOB");
            mSQLView.AddColumnAlias("DEFAULTAREA");
            mSQLView.AddColumnAlias("EMAIL");
            mSQLView.AddColumnAlias("EMPLOYEECODE");
            mSQLView.AddColumnAlias("EMPLOYEETYPE");
            mSQLView.AddColumnAlias("FIRSTNAME");
            mSQLView.AddColumnAlias("GENDER");
            mSQLView.AddColumnAlias("LASTNAME");
            mSQLView.AddColumnAlias("LIMITBYAREA");
            mSQLView.AddColumnAlias("MEMBERNUMBER");
            mSQLView.AddColumnAlias("PAYROLLCYCLE");
            mSQLView.AddColumnAlias("PAYROLLREPORTING");
            mSQLView.AddColumnAlias("PHONEHOME");
            mSQLView.AddColumnAlias("PHONEMOBILE");
            mSQLView.AddColumnAlias("POSTCODE");
            mSQLView.AddColumnAlias("PREFERREDHOURS");
            mSQLView.AddColumnAlias("SALARYWEEKLYAMOUNT");
            mSQLView.AddColumnAlias("SALUTATION");
            mSQLView.AddColumnAlias("SITECODE");
            mSQLView.AddColumnAlias("STARTDATE");
            mSQLView.AddColumnAlias("STATE");
            mSQLView.AddColumnAlias("SUBURB");
            mSQLView.AddColumnAlias("SUPERFUND");
            mSQLView.AddColumnAlias("TAXFILENUMBER");
            mSQLView.AddColumnAlias("TERMINATIONDATE");
            mSQLView.AddColumnAlias("WAGERATES");
            mSQLView.AddColumnAlias("WORKINGHOURS");
        }
    }
}
