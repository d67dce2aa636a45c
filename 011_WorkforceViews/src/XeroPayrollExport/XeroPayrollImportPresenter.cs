/*
 * Imports from the Xero payroll API: either the pay item codes, or the payslips of a posted pay
 * run into a local pay period. Display attaches this presenter to the view, fills in the verified
 * weekly statuses and the pay cycles, and returns the view's result before detaching. While the
 * view is showing, it calls SetImportType, SetWeeklyStatus and SetPaycycle to record the user's
 * choices in fields, and Import then dispatches on the import type. Each import first gets an
 * OAuth access token through the authentication view, scoped to the endpoints it needs. It shows a
 * wait cursor while it talks to Xero, and every failure shows a warning on the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.Views.Presenters;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;
using XeroApi.OAuth;
using log4net;
using DevDefined.OAuth.Framework;

namespace Workforce.Views.XeroPayrollExport
{
    public class XeroPayrollImportPresenter : IPayrollImportPresenter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(XeroPayrollImportPresenter));

        private IXeroPayrollImportView mView = null;
        private IXeroAuthenticationView mAuthenticationView = null;
        private IPayrollIdentification mIdentification = null;
        private IPayrollInterface mPayrollInterface = null;
        private IItemCodeManager mItemCodeManager = null;
        private IWeeklyStatusManager mWeeklyStatusManager = null;
        private IAreaManager mAreaManager = null;
        private IConfiguration mConfiguration = null;
        /// <summary>
        /// While this is DoNotImport, the view cannot run an import and Import returns false.
        /// </summary>
        private ImportType mImportType = ImportType.DoNotImport;
        /// <summary>
        /// Stays at MinValue until SetWeeklyStatus receives a non-null status. It is used both to
        /// find the posted pay run and as the PayDate of every imported line.
        /// </summary>
        private DateTime mWeekEnding;
        /// <summary>
        /// AddPayCycles sets this from configuration each time Display runs, and SetPaycycle then
        /// overrides it with the user's choice.
        /// </summary>
        private PayrollCycle mCurrentPayCycle;

        /// <summary>
        /// All eight dependencies are required. The constructor already touches the view, through
        /// SetImportType, so the view must be usable before the presenter is built.
        /// </summary>
        public XeroPayrollImportPresenter(IXeroPayrollImportView view, IXeroAuthenticationView authenticationView, IPayrollIdentification identification, IPayrollInterface payrollInterface, IItemCodeManager itemCodeManager, IWeeklyStatusManager weeklyStatusManager, IAreaManager areaManager, IConfiguration config)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (authenticationView == null) throw new ArgumentNullException("authenticationView");
            if (identification == null) throw new ArgumentNullException("identification");
            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            if (itemCodeManager == null) throw new ArgumentNullException("itemCodeManager");
            if (weeklyStatusManager == null) throw new ArgumentNullException("weeklyStatusManager");
            if (areaManager == null) throw new ArgumentNullException("areaManager");
            if (config == null) throw new ArgumentNullException("config");

            mView = view;
            mAuthenticationView = authenticationView;
            mIdentification = identification;
            mPayrollInterface = payrollInterface;
            mItemCodeManager = itemCodeManager;
            // The item code manager gets the identification's ApplicationId here, before any
            // import uses it.
            mItemCodeManager.ApplicationId = mIdentification.ApplicationId;
            mWeeklyStatusManager = weeklyStatusManager;
            mAreaManager = areaManager;
            mConfiguration = config;

            // Makes the view start with CanRunImport false.
            SetImportType(ImportType.DoNotImport);
            mWeekEnding = DateTime.MinValue;
        }

        public bool Display()
        {
            // The presenter is attached before the lists are filled so the view can call back
            // while they load. The finally block detaches it even if filling or showing the view
            // throws.
            mView.AttachPresenter(this);

            try
            {
                AddPayPeriods();
                // Besides filling the view, this resets mCurrentPayCycle to the configured cycle.
                AddPayCycles();
                return mView.Display();
            }
            finally
            {
                mView.RemovePresenter();
            }
        }

        /// <summary>
        /// The filename is ignored and the call behaves exactly like Display().
        /// </summary>
        [Obsolete("Display(System.String) is obsolete in the XeroPayrollImportPresenter class, please use Display() instead.")]
        public bool Display(string filename)
        {
            return Display();
        }

        /// <summary>
        /// The presenter owns both views and disposes of them together.
        /// </summary>
        public void Dispose()
        {
            mView.Dispose();
            mAuthenticationView.Dispose();
        }

        public void SetImportType(ImportType importType)
        {
            // The view's CanRunImport follows the import type: it is false only for DoNotImport.
            mImportType = importType;
            mView.CanRunImport = mImportType != ImportType.DoNotImport;
        }

        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            // A null status is ignored and the previous week ending is kept. The time of day is
            // dropped.
            if (weeklyStatus != null)
                mWeekEnding = weeklyStatus.Weekending.Date;
        }

        public void SetPaycycle(Workforce.LorlaTor.Core.PayrollCycle payCycle)
        {
            mCurrentPayCycle = payCycle;
        }

        public bool Import()
        {
            // Only item codes and payroll adjustments reach Xero; any other type returns false
            // without contacting it.
            switch (mImportType)
            {
                case ImportType.ItemCodes:
                    return ImportItemCodes();
                case ImportType.PayrollAdjustments:
                    return ImportPayroll();
                default:
                    return false;
            }
        }

        private bool ImportItemCodes()
        {
            string xmlResponse = string.Empty;
            bool result = false;
            XeroApiPublicSession session = XeroManager.XeroSession();
            IToken accessToken = GenerateXeroAccessToken(session, XeroConstants.PayItemsAuthorisationSuffix);

            // A null token means authentication failed. The method then returns false before the
            // wait cursor is shown.
            if (accessToken == null)
            {
                mView.DisplayWarning("Failed to authenticate.", "Error");
                return result;
            }

            // The wait cursor is turned on only after authentication succeeds. The finally block
            // turns it off on every later path, including returns and exceptions.
            mView.EnableWaitCursor();

            try
            {
                result = RetrieveFromXero(session, accessToken, XeroConstants.PayItemsEndpoint, out xmlResponse);

                if (result)
                {
                    var resultList = XeroItemCodeImporter.ReadXml(xmlResponse);

                    // If no item codes come back, a warning is shown but the result stays true,
                    // because the fetch itself succeeded.
                    if (resultList.Count() > 0)
                    {
                        foreach (ItemCode temp in resultList)
                        {
                            // Exists decides the case: a known code is updated by its Id, and any
                            // other code is created.
                            if (mItemCodeManager.Exists(temp))
                                mItemCodeManager.Update(temp.Id, temp);
                            else
                                mItemCodeManager.Create(temp);
                        }
                    }
                    else
                        mView.DisplayWarning("No item codes to import.", "No Item Codes");
                }
                else
                    mView.DisplayWarning("Failed to retrieve PayItems from Xero.", "Error");

                return result;
            }
            finally
            {
                mView.DisableWaitCursor();
            }
        }

        private bool ImportPayroll()
        {
            string xmlResponse = string.Empty;
            bool result = false;
            XeroApiPublicSession session = XeroManager.XeroSession();
            // One token covers pay runs, payroll calendars and payslips; the three authorisation
            // suffixes are joined with commas into one string.
            IToken accessToken = GenerateXeroAccessToken(session, string.Format("{0},{1},{2}", XeroConstants.PayRunsAuthorisationSuffix, XeroConstants.PayrollCalendarsAuthorisationSuffix, XeroConstants.PayslipAuthorisationSuffix));

            if (accessToken == null)
            {
                mView.DisplayWarning("Failed to authenticate.", "Error");
                return result;
            }

            mView.EnableWaitCursor();

            try
            {
                // Guid.Empty means Xero has no payroll calendar for the chosen pay cycle.
                Guid calendarId = XeroManager.RetrievePayrollCalendarId(session, accessToken, mCurrentPayCycle);

                if (calendarId == Guid.Empty)
                {
                    mView.DisplayWarning("Failed to retrieve PayrollCalendar for selected pay cycle from Xero.", "Error");
                    return result;
                }

                // Looks up the posted pay run for mWeekEnding within that calendar. Guid.Empty
                // means no posted run was found.
                Guid payrunId = XeroManager.RetrievePostedPayRunId(session, accessToken, mWeekEnding, calendarId);

                if (payrunId == Guid.Empty)
                {
                    mView.DisplayWarning("Failed to retrieve posted Pay Run for selected period from Xero. Please ensure that the Pay Run has been Posted in Xero.", "Error");
                    return result;
                }

                string endpoint = string.Format("{0}/{1}", XeroConstants.PayRunsEndpoint, payrunId);
                result = RetrieveFromXero(session, accessToken, endpoint, out xmlResponse);

                if (result)
                {
                    // The pay run detail gives the ids of its payslips, and each payslip is
                    // fetched separately below.
                    var payslipIds = XeroManager.ParsePayRunDetailResponse(xmlResponse);
                    List<PayImport> resultList = new List<PayImport>();
                    Guid groupId = mConfiguration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
                    var cycle = (RosterCycle)mConfiguration.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0);
                    var cycleStartDate = mConfiguration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate, DateTime.MinValue);
                    var startDayOfWeek = mConfiguration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
                    // Both pay period dates are derived by DateUtilities from mWeekEnding and the
                    // configured roster cycle, its start date and the first day of the week.
                    var payPeriodStartDate = DateUtilities.Weekending(DateUtilities.RosterCycleStartDate(mWeekEnding, cycleStartDate, cycle), startDayOfWeek);
                    var payPeriodEndDate = DateUtilities.RosterCycleEndDate(mWeekEnding, cycleStartDate, cycle);
                    // The local period is found by its end date and group. null means this period
                    // has not been loaded yet.
                    var payPeriod = mPayrollInterface.PayPeriodManager.Retrieve(payPeriodEndDate, groupId);

                    if (payPeriod != null)
                    {
                        // If the user declines the reload, nothing is cleared and the method
                        // returns the result of the pay run fetch, which is true at this point.
                        if (!mView.DisplayPrompt(string.Format("Pay details for week ending {0} have already been loaded into Workforce Management!\nAre you sure you wish to reload this week from Powerpay?", payPeriodEndDate.ToShortDateString()), "This pay period already exists, we need to delete it first"))
                            return result;
                    }

                    // The summary for the period end is cleared whether the period already existed
                    // or is about to be created.
                    mPayrollInterface.ClearPayrollSummary(payPeriodEndDate, groupId, false);

                    // An existing period is reused, so its Id stays the same; a new one is created
                    // only when none was found.
                    if (payPeriod == null)
                    {
                        payPeriod = new PayPeriod(payPeriodEndDate, groupId);
                        mPayrollInterface.PayPeriodManager.Create(payPeriod);
                    }

                    Guid employeeCode;
                    PayImport tempPayImport;
                    Guid employeeId;
                    ItemCode itemCode;

                    foreach (Guid id in payslipIds)
                    {
                        endpoint = string.Format("{0}/{1}", XeroConstants.PayslipEndpoint, id);
                        xmlResponse = string.Empty;
                        // Each payslip fetch overwrites result. Any failure leaves through the
                        // else branch, so after the loop result is true, including when there were
                        // no payslips.
                        result = RetrieveFromXero(session, accessToken, endpoint, out xmlResponse);

                        if (result)
                        {
                            var list = XeroPayslipImporter.ReadXml(xmlResponse, out employeeCode);

                            // A payslip with no employee code, or whose code maps to no local
                            // employee, is skipped without a warning.
                            if (employeeCode != Guid.Empty)
                            {
                                // Maps the Xero employee id, as text, to the local employee that
                                // holds it as a code.
                                employeeId = mPayrollInterface.EmployeeCodeManager.ifEmployeeId(employeeCode.ToString());

                                if (employeeId != Guid.Empty)
                                {
                                    foreach (PayImport pim in list)
                                    {
                                        // Each line is stamped with the local employee, the week
                                        // ending as its pay date and the local period's Id.
                                        tempPayImport = pim;
                                        tempPayImport.EmployeeId = employeeId;
                                        tempPayImport.PayDate = mWeekEnding;
                                        tempPayImport.PayPeriodId = payPeriod.Id;
                                        itemCode = FindItemCode(tempPayImport.ItemId);

                                        // A line whose item is not found is dropped. A super
                                        // guarantee item is also left out here; super-only imports
                                        // are generated separately below.
                                        if (itemCode != null)
                                        {
                                            tempPayImport.ItemCode = itemCode.Code;

                                            if (!itemCode.IsSuperGuarantee)
                                                resultList.Add(tempPayImport);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Collected lines are discarded and false is returned. By now the
                            // summary has been cleared and the period may have been created, but
                            // no pay import lines have been written.
                            mView.DisplayWarning(string.Format("Failed to retrieve Pay Slip Details for ID {0} from Xero.", id), "Error");
                            resultList.Clear();
                            return result;
                        }
                    }

                    // Lines are written only after every payslip has been fetched.
                    foreach (PayImport pi in resultList)
                    {
                        tempPayImport = pi;
                        mPayrollInterface.PayImportManager.Create(tempPayImport);
                    }

                    GenericPayrollImporter generic = new GenericPayrollImporter(mPayrollInterface, mConfiguration);
                    // Generates the super-only pay imports for the group and the period end.
                    generic.GeneratePayImport(groupId, payPeriodEndDate, PayrollReporting.SuperOnly);

                    IEnumerable<Area> areaList = mAreaManager.RetrieveSiteList(groupId);

                    // Reloads pay revenue over the period's dates for each site in the group.
                    foreach (Area s in areaList)
                        mPayrollInterface.RevenueManager.ReloadPayRevenue(s.Id, payPeriod, payPeriodStartDate, payPeriodEndDate);

                    // Validating the period comes last, after all imports and revenue reloads.
                    mPayrollInterface.PayPeriodManager.Validate(payPeriodEndDate, groupId);
                }
                else
                    mView.DisplayWarning("Failed to retrieve Pay Run Details from Xero.", "Error");

                return result;
            }
            finally
            {
                mView.DisableWaitCursor();
            }
        }

        private ItemCode FindItemCode(Guid itemCode)
        {
            // This uses the payroll interface's item code manager, not mItemCodeManager.
            return mPayrollInterface.ItemCodeManager.Retrieve(itemCode);
        }

        private IToken GenerateXeroAccessToken(XeroApiPublicSession session, string authorisationEndpointSuffix)
        {
            // Each token request starts with an empty verification code on the authentication
            // view. A null token means authentication failed.
            mAuthenticationView.VerificationCode = string.Empty;
            IToken accessToken = mAuthenticationView.GenerateXeroAccessToken(session, authorisationEndpointSuffix);

            return accessToken;
        }

        private bool RetrieveFromXero(XeroApiPublicSession session, IToken accessToken, string endpoint, out string response)
        {
            // Returns false with an empty response when no request can be built. Otherwise it
            // returns whatever SendRequest reports.
            response = string.Empty;
            var request = XeroManager.XeroGetRequest(session, accessToken, endpoint);

            if (request == null)
                return false;

            return XeroManager.SendRequest(request, out response);
        }

        private void AddPayCycles()
        {
            mView.ClearPayCycles();
            // GetInt is read here without a default. If the configured number is not one of the
            // three cycles below, none of them is selected.
            mCurrentPayCycle = (PayrollCycle)mConfiguration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            mView.AddPayrollCycle(PayrollCycle.Weekly, mCurrentPayCycle == PayrollCycle.Weekly);
            mView.AddPayrollCycle(PayrollCycle.Fortnightly, mCurrentPayCycle == PayrollCycle.Fortnightly);
            mView.AddPayrollCycle(PayrollCycle.FourWeek, mCurrentPayCycle == PayrollCycle.FourWeek);
        }

        private void AddPayPeriods()
        {
            // Only weekly statuses marked Verified for the configured group are offered as pay
            // periods.
            IEnumerable<WeeklyStatus> statusList = mWeeklyStatusManager.RetrieveList(mConfiguration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), WeeklyStatusCode.Verified);

            mView.ClearPayPeriods();

            foreach (WeeklyStatus wos in statusList)
                mView.AddWeeklyStatus(wos);
        }
    }
}
