/*
 * Shows a completed roster in a view. It builds one record per roster detail, holding the actual
 * times, wage category, classification, base rate and summed adjustment pay, and then shows wage
 * totals against actual revenue. Reactivate returns the roster to active unless the week's payroll
 * status blocks it, and may first roll that status back. m_current is set only between retrieval
 * in Display and the end of m_view.Display(), so Roster and Reactivate only act during that span.
 * Dispose disposes the view.
 */
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.RosterCompleted;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Contains the logic to populate the given Roster for the selected week and area
    /// </summary>
	public class RosterCompletedPresenter : System.IDisposable
	{
        private IRosterCompletedView m_view;
        private IRosterManager m_rosterManager;
        private IPayrollActivityManager m_payrollManager;
        private IRosterDetailManager m_rosterDetailManager;
        private IWageRateManager m_wageRateManager;
        private IEmployeeTypeManager m_employeeTypeManager;
        private IWeeklyStatusManager m_weeklyStatusManager;
        private INoteManager m_noteManager;
        /// <summary>
        /// Set by Display when the retrieved roster is Completed, and cleared once m_view.Display
        /// returns or throws. While it is null, Reactivate does nothing.
        /// </summary>
        private Roster m_current;
        private IConfiguration m_configuration;

        /// <summary>
        /// Every dependency is required, and a null argument throws ArgumentNullException naming
        /// it. configuration is checked last, after all the managers.
        /// </summary>
        public RosterCompletedPresenter(IRosterCompletedView view, IConfiguration configuration, IRosterManager rosterManager, IRosterDetailManager rosterDetailManager, IPayrollActivityManager payrollManager,
            IWageRateManager wageRateManager, IEmployeeTypeManager employeeTypeManager, IWeeklyStatusManager weeklyStatusManager, INoteManager noteManager)
        {
            if (view == null) throw new System.ArgumentNullException("view");
            m_view = view;

            if (rosterManager == null) throw new System.ArgumentNullException("rosterManager");
            m_rosterManager = rosterManager;

            if (payrollManager == null) throw new System.ArgumentNullException("payrollManager");
            m_payrollManager = payrollManager;

            if (rosterDetailManager == null) throw new System.ArgumentNullException("rosterDetailManager");
            m_rosterDetailManager = rosterDetailManager;

            if (wageRateManager == null) throw new System.ArgumentNullException("wageRateManager");
            m_wageRateManager = wageRateManager;

            if (employeeTypeManager == null) throw new System.ArgumentNullException("employeeTypeManager");
            m_employeeTypeManager = employeeTypeManager;

            if (weeklyStatusManager == null) throw new System.ArgumentNullException("weeklyStatusManager");
            m_weeklyStatusManager = weeklyStatusManager;

            if (noteManager == null) throw new System.ArgumentNullException("noteManager");
            m_noteManager = noteManager;

            if (configuration == null) throw new System.ArgumentNullException("configuration");
            m_configuration = configuration;
        }

        /// <summary>
        /// Returns null outside Display, and also when the requested roster is missing or not
        /// Completed.
        /// </summary>
        public Roster Roster
        {
            get { return m_current; }
        }

        public void Reactivate()
        {
            if (m_current != null)
            {
                RosterCycle cycle = (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId);
                System.DateTime cycleStartDate = m_configuration.GetValue<System.DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate);
                // The weekly status is keyed by this date, which DateUtilities derives from the
                // roster's weekending, the configured cycle start and the cycle kind. The same
                // date is used for both Retrieve and Update below.
                System.DateTime rosterCycleStart = DateUtilities.RosterCycleEndDate(m_current.Weekending, cycleStartDate, cycle);
                string cycleDescription = Workforce.LorlaTor.Core.StringUtilities.GetStringValue(cycle);

                // Declining this first prompt leaves the roster and the view untouched.
                if( m_view.DisplayPrompt("You are going to Reactivate this roster and exit this screen\nAre you sure?", "Please Choose..."))
                {
                    WeeklyStatus status = m_weeklyStatusManager.Retrieve(rosterCycleStart, m_current.Area.GroupId);

                    // With no status record for the group and date, the roster is activated
                    // without any payroll check.
                    if (status != null)
                    {
                        // Once the week is AdjustmentsLocked or StoresPaid, reactivation is
                        // refused and the view stays open.
                        if (status.WeeklyStatusCode == WeeklyStatusCode.AdjustmentsLocked || status.WeeklyStatusCode == WeeklyStatusCode.StoresPaid)
                        {
                            m_view.DisplayWarning(string.Format("{0} has already been sent to payroll. So cannot be reactivated", cycleDescription), "Warning");
                            return;
                        }
                        else if (status.WeeklyStatusCode == WeeklyStatusCode.WagePaymentProcessed)
                        {
                            // For WagePaymentProcessed, the user must confirm a second time.
                            // Confirming rolls the status back to SalesLocked before activation.
                            // Any other status code goes straight to Activate.
                            if( m_view.DisplayPrompt("Reactiving this roster will reset any manual adjustments added to the financials\nAre you sure?", "Please Choose..."))
                            {
                                status.WeeklyStatusCode = WeeklyStatusCode.SalesLocked;
                                m_weeklyStatusManager.Update(rosterCycleStart, status.GroupId, status);
                            }
                            else
                            {
                                //user doesnt want to reload so use has to close explicitly
                                return;
                            }
                        }
                    }

                    // Activation is followed by closing the view, which ends m_view.Display()
                    // inside Display.
                    m_rosterManager.Activate(m_current);
                    m_view.CloseView();
                }          
            }
        }

        /// <summary>
        /// The presenter is attached before anything else, so the outer finally can always detach
        /// it. A missing or non-Completed roster shows nothing.
        /// </summary>
        public void Display(System.Guid rosterId)
        {
            m_view.AttachPresenter(this);

            try
            {
                m_current = m_rosterManager.Retrieve(rosterId);
                
                if (m_current != null && m_current.RosterStatus == RosterStatus.Completed)
                {
                    // Loaded once and matched per detail by ActualEmployeeTypeId.
                    System.Collections.ObjectModel.Collection<EmployeeType> employeeTypes = m_employeeTypeManager.RetrieveList();

                    m_view.RosterDescription = m_current.Description;
                    m_view.AreaDescription = m_current.Area.Description;                    
                    m_view.Weekending = m_current.Weekending;
                    m_view.TargetDollar = m_current.TargetWageAmount;

                    // These are the Adjustment-cost pay items for the area's group and weekending,
                    // narrowed to this roster. They feed both the base rate and the wage totals.
                    System.Collections.Generic.List<PayrollActivity> payrolls = m_payrollManager.RetrieveList(new WeeklyStatus(m_current.Area.GroupId, m_current.Weekending), CostType.Adjustment).Where(o => o.RosterId == m_current.Id).ToList();

                    System.Decimal roTotal = 0;

                    System.Collections.ObjectModel.Collection<RosterDetail> rosterDetails = m_rosterDetailManager.Retrieve(m_current.Id);

                    // LINQ OrderBy is stable, and each later OrderBy becomes the primary key. The
                    // final order is therefore by date, then actual start time, then last name.
                    foreach (RosterDetail rd in rosterDetails.OrderBy(o => o.Employee.LastName).OrderBy(o => o.Actual.Clock.Start).OrderBy(o => o.RosterDetailDate).ToList<RosterDetail>())
                    {
                        RosterCompletedRecord record = new RosterCompletedRecord();

                        // If no type matches, WageCategory and WageCategoryId stay unset.
                        EmployeeType employeeType = CollectionUtilities.Find(employeeTypes, o => o.Id == rd.ActualEmployeeTypeId);

                        record.DayofWeek = rd.RosterDetailDate.DayOfWeek;
                        record.BreakMinutes = rd.ActualBreakTime();                       
                        record.StartTime = rd.Actual.Clock.Start;
                        record.EndTime = rd.Actual.Clock.End;

                        if (employeeType != null)
                        {
                            record.WageCategory= employeeType.WageRate.Description;
                            record.WageCategoryId = employeeType.WageRate.Id;
                        }

                        record.Employee = rd.Employee.ToString();

                        // Casual employees get an empty classification. For others, the
                        // classification stays unset when the lookup returns null.
                        if (rd.Employee.WorkType.Id != (int)WorkType.Casual)
                        {
                            WageClassification wc = m_wageRateManager.RetrieveWageClassification(rd.ActualClassificationCodeId);

                            if (wc != null)
                                record.Classification = wc.Category.ToString();
                        }
                        else
                        {
                            record.Classification = string.Empty;
                        }

                        record.EmployeeId = rd.Employee.Id;

                        // The rate comes from the first Normal pay item with the same
                        // classification anywhere in this roster's items, not only the current
                        // employee's. If there is none, the rate stays unset.
                        PayrollActivity payroll = payrolls.FirstOrDefault(o => o.WageClassification == rd.ActualClassificationCodeId && o.PayItemType.Id == PayItemType.Normal);

                        if (payroll != null)
                            record.HourlyBaseRate = payroll.BaseHourlyRate;

                        // This sums every item for this employee and detail, and is 0 when there
                        // are none. For example, items of 120.50 and 30.00 give 150.50, which is
                        // also added to roTotal.
                        record.WageAmountTotal = payrolls.Where(o => o.Employee.Id == rd.Employee.Id && o.RosterDetailId == rd.Id).Sum(o => o.PayItemAmount);

                        roTotal += record.WageAmountTotal;

                        record.HoursWorked = rd.Actual.HoursExcludingBreak();
                        record.IsApproved = rd.IsApproved;
                        m_view.AddRecord(record);
                    }

                    System.Decimal revenue = m_rosterManager.CalculateActualRosterRevenue(m_current);

                    m_view.Revenue = revenue;
                    m_view.WageCostDollar = roTotal;

                    // With zero revenue, WageCostPercent is not set. Otherwise it is a fraction:
                    // for example, 1500 wages over 6000 revenue gives 0.25.
                    if (revenue != 0)
                    {
                        m_view.WageCostPercent = roTotal / revenue;
                    }

                    try
                    {
                        m_view.Display();
                    }
                    finally
                    {
                        // Clearing here ends the window in which Reactivate can act, whether the
                        // view returns normally or throws.
                        m_current = null;
                    }
                }
            }
            finally
            {
                // Runs on every path, including a missing roster or an exception from the
                // managers.
                m_view.RemovePresenter();
            }
        }

        #region IDisposeable Members

        /// <summary>
        /// Only the view is disposed; the managers and configuration are left as they are.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}
