/*
 * Runs payroll or employee exports from a view to the Xero web service. Display attaches this
 * presenter to the view, fills the view's pay-period and pay-cycle lists, and detaches it when the
 * view returns. While the presenter is attached, the view's calls to the setters store the chosen
 * export type, week ending, pay cycle and employee options in fields, and the parameterless Export
 * reads them back. Export hands off to ExportPayroll, which imports payroll activity, checks it
 * against a configured ceiling, authenticates and posts timesheet XML. It can also hand off to
 * ExportEmployees, which filters employees, looks up payroll calendar ids and posts employee XML.
 * Both paths get an OAuth token through the authentication view and send through XeroManager. When
 * a request fails, the per-employee errors in the response are added to the caller's message
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DevDefined.OAuth.Framework;
using RENDALOR.Configuration;
using log4net;
using XeroApi.OAuth;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;
using Workforce.Views.Presenters;

namespace Workforce.Views.XeroPayrollExport
{
    /// <summary>
    /// Implements IPayrollExportPresenter so a payroll export view can drive it. Disposing it
    /// disposes both views passed to the constructor.
    /// </summary>
    public class XeroPayrollExportPresenter : IPayrollExportPresenter, IDisposable
    {
        #region Constants

        /// <summary>
        /// Shared by all instances; writes the generated XML and the raw API responses at debug
        /// level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(XeroPayrollExportPresenter));

        #endregion

        #region Properties

        #region Filename

        /// <summary>
        /// The <see cref="System.String"/> property for the filename.
        /// </summary>
        public string Filename
        {
            get
            {
                return string.Empty;
            }
            set
            {
                
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Public Subroutines

        #region Constructors

        /// <summary>
        /// All eight dependencies are required, and a null argument throws ArgumentNullException
        /// with that parameter's name. The payroll interface's Identification must be readable
        /// here, because both code managers get its application id before first use.
        /// </summary>
        public XeroPayrollExportPresenter(IXeroPayrollExportView view, IXeroAuthenticationView authenticationView, IPayrollInterface payrollInterface,
            IConfiguration configuration, IWeeklyStatusManager weeklyStatusManager, IEmployeeManager employeeManager, IEmployeeCodeManager employeeCodeManager,
            IItemCodeManager itemCodeManager)
        {
            // Validate the parameters...
            if (view == null) throw new ArgumentNullException("view");
            if (authenticationView == null) throw new ArgumentNullException("authenticationView");
            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (weeklyStatusManager == null) throw new ArgumentNullException("weeklyStatusManager");
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            if (employeeCodeManager == null) throw new ArgumentNullException("employeeCodeManager");
            if (itemCodeManager == null) throw new ArgumentNullException("itemCodeManager");

            mView = view;
            mAuthenticationView = authenticationView;
            mPayrollInterface = payrollInterface;
            mConfiguration = configuration;
            mWeeklyStatusManager = weeklyStatusManager;
            mEmployeeManager = employeeManager;
            mEmployeeCodeManager = employeeCodeManager;
            // This writes to the injected manager instances, so any other holder of the same
            // instances sees this application id from now on.
            mEmployeeCodeManager.ApplicationId = mPayrollInterface.Identification.ApplicationId;
            mItemCodeManager = itemCodeManager;
            mItemCodeManager.ApplicationId = mPayrollInterface.Identification.ApplicationId;
            // Start state: employee exports skip terminated employees and employees who already
            // have a payroll code. The MinValue week ending makes a payroll export fail validation
            // until a week is set.
            mExportTerminated = false;
            mUpdateExistingRecords = false;
            mWeekEnding = DateTime.MinValue;
            mCurrentExport = default(ExportType);
        }

        #endregion

        /// <summary>
        /// This method displays the view.
        /// </summary>
        /// <returns>It returns <b>true</b> when the View has been dispalayed successfully, <b>false</b> otherwise.</returns>
        public bool Display()
        {
            // The presenter is attached before the lists are filled. The finally block detaches it
            // even if loading or the view throws, so the view never holds this presenter after
            // Display returns.
            mView.AttachPresenter(this);
            try
            {
                // AddPayCycles resets mCurrentPayCycle from configuration, so each Display call
                // discards a cycle chosen earlier through SetPaycycle.
                AddPayPeriods();
                AddPayCycles();

                return mView.Display();
            }
            finally
            {
                mView.RemovePresenter();
            }
        }

        /// <summary>
        /// Returns false without changing any state when a non-employee export has no week ending.
        /// For example, Payroll with DateTime.MinValue returns false, while Employees with MinValue
        /// goes ahead because that path never uses the date. The null check on messages comes after
        /// this early return, so an invalid payroll date with a null collection returns false
        /// instead of throwing.
        /// </summary>
        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            // parameter validation
            if ((exportType != ExportType.Employees) && (weekending == DateTime.MinValue)) return false;
            if (messages == null) throw new ArgumentNullException("messages");

            // Stores the arguments in the fields so the parameterless overload and later setters
            // see the values last used. Clearing messages means the collection holds only this
            // run's messages.
            mWeekEnding = weekending;
            mCurrentExport = exportType;
            messages.Clear();

            // A payroll export uses mCurrentPayCycle, which comes from configuration or from
            // SetPaycycle. An employee export uses the two stored option flags. Any other export
            // type falls through to false.
            if (exportType == ExportType.Payroll) return ExportPayroll(weekending, groupId, mCurrentPayCycle, ref messages);
            if (exportType == ExportType.Employees) return ExportEmployees(mExportTerminated, mUpdateExistingRecords, groupId, ref messages);

            return false;
        }

        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            return string.Empty;
        }

        /// <summary>
        /// This interface method is used to dispose and clean up the view.
        /// </summary>
        public void Dispose()
        {
            // Only the two views are disposed; the managers and configuration are left to whoever
            // supplied them.
            mView.Dispose();
            mAuthenticationView.Dispose();
        }

        /// <summary>
        /// This method adds pay cycle names to the view.
        /// </summary>
        private void AddPayCycles()
        {
            // make sure pay cycle list is empty first...
            mView.ClearPayCycles();

            // The configured integer is cast to a cycle. Each of the three cycles is added with a
            // flag that marks the configured one as selected. If the configured value matches none
            // of them, no entry is selected, but mCurrentPayCycle still holds that value.
            mCurrentPayCycle = (PayrollCycle)mConfiguration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            mView.AddPayrollCycle(PayrollCycle.Daily, mCurrentPayCycle == PayrollCycle.Daily);
            mView.AddPayrollCycle(PayrollCycle.Weekly, mCurrentPayCycle == PayrollCycle.Weekly);
            mView.AddPayrollCycle(PayrollCycle.Fortnightly, mCurrentPayCycle == PayrollCycle.Fortnightly);
        }

        /// <summary>
        /// Called by the view when the user picks a cycle. It overrides the configured cycle until
        /// the next Display.
        /// </summary>
        public void SetPaycycle(PayrollCycle payCycle)
        {
            mCurrentPayCycle = payCycle;
        }

        /// <summary>
        /// This method adds all week endings that have been finalised to the view.
        /// </summary>
        private void AddPayPeriods()
        {
            // Retrieve finalised pay cycles...
            IEnumerable<WeeklyStatus> lPayPeriods = mWeeklyStatusManager.RetrieveList(mConfiguration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId),
                new WeeklyStatusCode[] { WeeklyStatusCode.Finalised });

            // Only weekly statuses in the Finalised state for the configured group reach the view.
            // The list is cleared after retrieval and before refilling, so repeated calls do not
            // duplicate entries.
            mView.ClearPayPeriods();

            foreach (WeeklyStatus lPayPeriod in lPayPeriods)
            {
                mView.AddWeeklyStatus(lPayPeriod);
            }
        }

        public void IsExportingTerminatedEmployees(bool value)
        {
            mExportTerminated = value;
        }

        public void IsUpdatingExistingRecords(bool value)
        {
            mUpdateExistingRecords = value;
        }

        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            // A null status is ignored and the previous week ending is kept.
            if (weeklyStatus != null) mWeekEnding = weeklyStatus.Weekending;
        }

        public void SetExportType(ExportType exportType)
        {
            mCurrentExport = exportType;

            // When the user switches to employee export, the stored flags are pushed back to the
            // view so its options show the values that Export will use.
            if (exportType == ExportType.Employees)
            {
                mView.SetIsTerminatedEmployeeIncluded(mExportTerminated);
                mView.SetIsUpdatingExistingRecords(mUpdateExistingRecords);
            }
        }

        public bool Export(ref Collection<PayrollMessage> messages)
        {
            // The group always comes from configuration, not from the view.
            return Export(mCurrentExport, mWeekEnding, mConfiguration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }

        #region Export Methods

        /// <summary>
        /// This method is used to export and upload payroll data to the Xero web service.
        /// </summary>
        /// <param name="weekending">The payroll process week ending.</param>
        /// <param name="groupId">The pay locations <b>Guid</b>.</param>
        /// <param name="cycle">The payroll process cycle.</param>
        /// <param name="messages">Any messages generated during the payroll export process.</param>
        /// <returns>It returns <b>true</b> upon successful export, <b>false</b> when the export fails.</returns>
        private bool ExportPayroll(DateTime weekending, Guid groupId, PayrollCycle cycle, ref Collection<PayrollMessage> messages)
        {
            // Stays false on every early exit: over the ceiling, failed authentication, or no
            // records.
            bool lSuccess = false;

            GenericPayrollImporter lImporter = new GenericPayrollImporter(mPayrollInterface, mConfiguration);

            Collection<PayrollExportRecord> payrollActivityRecords = new Collection<PayrollExportRecord>();
            payrollActivityRecords.AddRange(lImporter.ImportPayrollActivity(groupId, weekending, false, cycle));
            if (payrollActivityRecords.Count > 0)
            {
                // The total adds absolute amounts, so negative lines also count toward the
                // ceiling. For example, amounts 100 and -30 give 130. When the setting is absent
                // the ceiling defaults to decimal.MaxValue, and the check never trips.
                decimal lTotal = payrollActivityRecords.Sum(o => Math.Abs(o.Amount));
                decimal lExpectedTotal = mConfiguration.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue);
                if (lTotal > lExpectedTotal)
                {
                    mView.DisplayWarning(string.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", lTotal),
                        "Warning");

                    return lSuccess;
                }

                // Authenticate
                XeroApiPublicSession lSession = XeroManager.XeroSession();
                // The token is requested with the timesheets authorisation suffix only. A null
                // result means authentication did not complete, and nothing is sent.
                var lAccessToken = GenerateXeroAccessToken(lSession, XeroConstants.TimesheetsAuthorisationSuffix);
                if (lAccessToken == null)
                {
                    mView.DisplayWarning("Failed to authenticate.", "Error");

                    return lSuccess;
                }

                // The cycle start is derived from the week ending, the earliest roster date among
                // the records and the cycle. Min cannot throw here because the list is known to be
                // non-empty.
                DateTime lStartDate = DateUtilities.PayrollCycleStartDate(weekending, payrollActivityRecords.Min(o => o.RosterDetailDate), cycle);

                // load export data...
                lSuccess = GenerateTimesheets(lSession, lAccessToken, groupId, payrollActivityRecords,
                    lStartDate, weekending, ref messages);
            }
            else mView.DisplayWarning("Nothing to export, please ensure that the pay run has been finalised for the selected period.", "Nothing to Export!");

            return lSuccess;
        }

        /// <summary>
        /// This method is used to export & upload employee data to the Xero system.
        /// </summary>
        /// <param name="includeTerminated">Include Terminated Employees flag.</param>
        /// <param name="groupId">The pay locations Guid.</param>
        /// <param name="messages">Any messages generated during the payroll export process.</param>
        /// <returns>It returns <b>true</b> upon successful export, <b>false</b> when the export fails.</returns>
        private bool ExportEmployees(bool includeTerminated, bool updateExisting, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            // lEmployees is a deferred query, so its Where filters run again each time it is
            // enumerated.
            IEnumerable<Employee> lEmployees = mEmployeeManager.RetrieveList(groupId).Where(o => (o.PayrollReporting != PayrollReporting.Do_Not_Report));
            if (!includeTerminated) lEmployees = lEmployees.Where(o => (o.EmployeeStatusCode != EmploymentStatus.Terminated));
            // Current codes are assigned before the PayrollCode filter below. Without this order,
            // employees who already have a code would not be recognised and would be sent again
            // when updating is off.
            mEmployeeCodeManager.AssignCurrentEmployeeCodes(lEmployees);

            // The "Ordinary Hours" item code is passed to the employee XML writer.
            ItemCode lOrdinary = mItemCodeManager.Retrieve("Ordinary Hours");
            if (!updateExisting) lEmployees = lEmployees.Where(o => string.IsNullOrEmpty(o.PayrollCode));

            // Adds each remaining employee's default classification before the XML is written.
            foreach (Employee lEmployee in lEmployees) lEmployee.EmployeeTypeClassification.Add(mEmployeeManager.RetrieveDefaultClassification(lEmployee.Id));

            // When the filters leave no employees, control skips to the "Nothing to export"
            // warning at the end.
            if (lEmployees.Count() > 0)
            {
                XeroApiPublicSession lSession = XeroManager.XeroSession();
                // Both authorisation suffixes are joined with a comma into one request, because
                // this path reads payroll calendars and then posts employees with the same token.
                var lAccessToken = GenerateXeroAccessToken(lSession, string.Format("{0},{1}", XeroConstants.EmployeesAuthorisationSuffix, 
                    XeroConstants.PayrollCalendarsAuthorisationSuffix));
                if (lAccessToken == null)
                {
                    mView.DisplayWarning("Failed to authenticate.", "Error");
                    return false;
                }

                // The map from cycle to calendar id is handed to the employee exporter.
                Dictionary<PayrollCycle, Guid> lPayrollCalendarIds = RetrievePayrollCalendarIds(lSession, lAccessToken);

                string lXml = string.Empty;
                if (lEmployees.Count() > 0)
                {
                    XeroEmployeeExporter lExporter = new XeroEmployeeExporter(groupId);
                    using (StreamReader lReader = new StreamReader(lExporter.WriteXml(lEmployees, lOrdinary, lPayrollCalendarIds, ref messages)))
                    {
                        lXml = lReader.ReadToEnd();
                    }
                }

                // Empty XML returns false without showing the user a warning.
                if (string.IsNullOrEmpty(lXml)) return false;

                log.DebugFormat("XML: {0}", lXml);

                bool lSuccess = false;
                string lResponse = string.Empty;
                // On failure, the response is parsed for errors and recorded against the matching
                // employees in messages.
                if (ExportToXero(lSession, lAccessToken, lXml, XeroConstants.EmployeesEndpoint, out lResponse)) lSuccess = true;
                else XeroManager.RecordErrorFromResponseByEmployee(lResponse, lEmployees, mEmployeeCodeManager, ref messages);

                log.DebugFormat("API Response: {0}", lResponse);
                // Runs whether the post succeeded or failed, so codes returned in any response are
                // stored against the employees.
                XeroManager.RecordEmployeeCodes(lResponse, lEmployees, mEmployeeCodeManager);

                return lSuccess;
            }

            mView.DisplayWarning("Nothing to export. This is possibly caused by no new employees to be uploaded (if option to Update Existing Employees is turned off).", "Nothing to Export");
            return false;
        }

        /// <summary>
        /// Makes one calendar lookup per cycle, and omits any cycle whose lookup returns
        /// Guid.Empty. The Unknown key aliases the calendar of the configured default cycle, which
        /// is Daily when unset. For example, with default Weekly and with Daily and Weekly found,
        /// the map holds Daily, Weekly and Unknown set to the weekly id. Unknown is absent if the
        /// default cycle's calendar was not found.
        /// </summary>
        private Dictionary<PayrollCycle, Guid> RetrievePayrollCalendarIds(XeroApiPublicSession session, IToken accessToken)
        {
            Dictionary<PayrollCycle, Guid> lIds = new Dictionary<PayrollCycle, Guid>();

            PayrollCycle lDefault = (PayrollCycle)mConfiguration.GetInt(SiteSettingConfigSwitches.PayrollCycle, (int)PayrollCycle.Daily);

            Guid lDailyCalendarId = XeroManager.RetrievePayrollCalendarId(session, accessToken, PayrollCycle.Daily);
            if (lDailyCalendarId != Guid.Empty)
            {
                lIds.Add(PayrollCycle.Daily, lDailyCalendarId);
                if (lDefault == PayrollCycle.Daily) lIds.Add(PayrollCycle.Unknown, lDailyCalendarId);
            }

            Guid lWeeklyCalendarId = XeroManager.RetrievePayrollCalendarId(session, accessToken, PayrollCycle.Weekly);
            if (lWeeklyCalendarId != Guid.Empty)
            {
                lIds.Add(PayrollCycle.Weekly, lWeeklyCalendarId);
                if (lDefault == PayrollCycle.Weekly) lIds.Add(PayrollCycle.Unknown, lWeeklyCalendarId);
            }

            Guid lFortnightlyCalendarId = XeroManager.RetrievePayrollCalendarId(session, accessToken, PayrollCycle.Fortnightly);
            if (lFortnightlyCalendarId != Guid.Empty)
            {
                lIds.Add(PayrollCycle.Fortnightly, lFortnightlyCalendarId);
                if (lDefault == PayrollCycle.Fortnightly) lIds.Add(PayrollCycle.Unknown, lFortnightlyCalendarId);
            }

            return lIds;
        }

        /// <summary>
        /// This method is used to generate a Xero access token. If it is not authenticated, the user must enter the verification code to authenticate.
        /// </summary>
        /// <param name="session">XeroApi.OAuth.XeroApiPublicSession</param>
        /// <param name="authorisationEndpointSuffix">Authorisation endpoint suffix (Employees or Timesheets).</param>
        /// <returns>The OAuth access token.</returns>
        private IToken GenerateXeroAccessToken(XeroApiPublicSession session, string authorisationEndpointSuffix)
        {
            // Clears the verification code first so that no code left from an earlier
            // authentication is carried into this one.
            mAuthenticationView.VerificationCode = string.Empty;
            return mAuthenticationView.GenerateXeroAccessToken(session, authorisationEndpointSuffix);
        }

        /// <summary>
        /// response is empty whenever no request could be built. Otherwise SendRequest fills it,
        /// and its result is returned unchanged.
        /// </summary>
        private bool ExportToXero(XeroApiPublicSession session, IToken accessToken, string xml, string endpoint, out string response)
        {
            response = string.Empty;

            var lRequest = XeroManager.XeroRequest(session, accessToken, "POST", endpoint, xml);
            if (lRequest == null) return false;

            if (XeroManager.SendRequest(lRequest, out response)) return true;

            return false;
        }

        private bool GenerateTimesheets(XeroApiPublicSession session, IToken accessToken, Guid groupId, IEnumerable<PayrollExportRecord> records,
            DateTime startDate, DateTime endDate, ref Collection<PayrollMessage> messages)
        {
            XeroTimesheetExporter lExporter = new XeroTimesheetExporter();

            string lXml = string.Empty;
            // Only item codes flagged ExportToXero are written into the timesheet XML.
            IEnumerable<ItemCode> lCodesToExport = mItemCodeManager.RetrieveList().Where(o => (o.ExportToXero));
            using (StreamReader lReader = new StreamReader(lExporter.WriteXml(records, startDate, endDate, lCodesToExport)))
            {
                lXml = lReader.ReadToEnd();
            }

            // Empty XML returns false without sending anything or adding any message.
            if (!string.IsNullOrEmpty(lXml))
            {
                log.Debug(lXml);

                string lResponse = string.Empty;
                if (ExportToXero(session, accessToken, lXml, XeroConstants.TimesheetsEndpoint, out lResponse)) return true;

                // Errors are matched against every employee in the group, not only those in the
                // exported records.
                IEnumerable<Employee> lEmployees = mEmployeeManager.RetrieveList(groupId);
                log.Debug(lResponse);
                XeroManager.RecordErrorFromResponseByEmployee(lResponse, lEmployees, mEmployeeCodeManager, ref messages);
            }

            return false;
        }

        #endregion

        #endregion

        #endregion

        #region Fields

        #region Field members

        private IXeroPayrollExportView mView;
        private IXeroAuthenticationView mAuthenticationView;
        private IPayrollInterface mPayrollInterface;
        private IConfiguration mConfiguration;
        private IWeeklyStatusManager mWeeklyStatusManager;
        private IEmployeeManager mEmployeeManager;
        private IEmployeeCodeManager mEmployeeCodeManager;
        private IItemCodeManager mItemCodeManager;
        /// <summary>
        /// Set only by AddPayCycles and SetPaycycle, and read by the payroll export.
        /// </summary>
        private PayrollCycle mCurrentPayCycle;
        private bool mExportTerminated;
        private bool mUpdateExistingRecords;
        /// <summary>
        /// MinValue marks "no week chosen"; Export checks it for payroll exports.
        /// </summary>
        private DateTime mWeekEnding;
        private ExportType mCurrentExport;

        #endregion

        #endregion
    }
}
