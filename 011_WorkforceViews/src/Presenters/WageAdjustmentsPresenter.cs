/*
 * Leads the user through a chain of dialogs that builds one PayrollActivity for a week. First the
 * user picks an active weekly allowance or miscellaneous penalty, then an employee, then enters an
 * amount or units. While each dialog is open, the view reports choices through the Change…
 * methods. When the dialog closes with true, SelectPenalty or SelectEmployee copies those choices
 * onto the shared m_activity. The activity is then tied to the roster for the employee's default
 * area, and a completed roster is created when none exists. Display returns the filled activity,
 * or null if any dialog is cancelled.
 */
using System;
using System.Linq;
using System.Transactions;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using RENDALOR.Configuration;

using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Rosters;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class WageAdjustmentsPresenter : IDisposable
    {
        #region Enums

        /// <summary>
        /// This decides which follow-up dialog Display opens. None means the first dialog was
        /// cancelled or the pay item type is neither of the two known ids.
        /// </summary>
        enum WeeklyAllowanceType
        {
            None,
            ManualSalaryAdjustment,
            Allowance,
            Deduction
        }

        #endregion

        #region Constants

        /// <summary>
        /// These ids are written to m_activity.PayItemType.Id by SelectPenalty, and
        /// DisplayWeeklyAllowancesView reads them back to choose a WeeklyAllowanceType.
        /// </summary>
        private readonly static int ManualSalaryAdjustmentPayItemTypeId = 10;
        private readonly static int WeeklyAllowanceDeductionPayItemTypeId = 4;

        /// <summary>
        /// Only attendance allowances whose Field1 equals this value are offered in the first
        /// dialog.
        /// </summary>
        private readonly static double WeeklyField1Id = 3;

        #endregion

        #region Variables

        private IEmployeeManager m_employeeManager;
        private IPenaltyManager m_penaltyManager;

        private IWeeklyAllowancesView m_weeklyAllowancesView;
        private IAllowanceEmployeeView m_allowanceEmployeeView;
        private IManualSalaryAdjustmentView m_manualSalaryAdjustmentView;
        private IAllowanceDeductionView m_allowanceDeductionView;

        /// <summary>
        /// A single activity is created here and filled across the whole Display flow. Each
        /// successful Display returns this same object.
        /// </summary>
        private PayrollActivity m_activity;

        /// <summary>
        /// Set by SelectPenalty, this controls the sign ChangeAllowanceDeductionAmount gives the
        /// rate and the caption of the amount dialog.
        /// </summary>
        private bool m_deduction;
        private string m_activityDescription;
        private Guid m_groupId;

        /// <summary>
        /// These hold the rows the views last reported and stay null until a selection is made.
        /// </summary>
        private Penalty m_selectedPenalty;
        private Employee m_selectedEmployee;

        #endregion

        public WageAdjustmentsPresenter
        (
            IConfiguration config,
            IEmployeeManager employeeManager,
            IPenaltyManager penaltyManager,
            IWeeklyAllowancesView weeklyAllowancesView, 
            IAllowanceEmployeeView allowanceEmployeeView, 
            IManualSalaryAdjustmentView manualSalaryAdjustmentView, 
            IAllowanceDeductionView allowanceDeductionView
        )
        {
            if (config == null) throw new ArgumentNullException("config");
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            if (penaltyManager == null) throw new ArgumentNullException("penaltyManager");
            if (weeklyAllowancesView == null) throw new ArgumentNullException("weeklyAllowancesView");
            if (allowanceEmployeeView == null) throw new ArgumentNullException("allowanceEmployeeView");
            if (manualSalaryAdjustmentView == null) throw new ArgumentNullException("manualSalaryAdjustmentView");
            if (allowanceDeductionView == null) throw new ArgumentNullException("allowanceDeductionView");

            m_employeeManager = employeeManager;
            m_penaltyManager = penaltyManager;

            m_weeklyAllowancesView = weeklyAllowancesView;
            m_allowanceEmployeeView = allowanceEmployeeView;
            m_manualSalaryAdjustmentView = manualSalaryAdjustmentView;
            m_allowanceDeductionView = allowanceDeductionView;

            m_activity = new PayrollActivity();

            m_deduction = false;

            // The group id is read once and used both for the employee list and as the activity's
            // GroupId.
            m_groupId = config.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            m_activityDescription = string.Empty;

            m_selectedPenalty = null;
            m_selectedEmployee = null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // All four injected views are disposed together with the presenter.
            m_weeklyAllowancesView.Dispose();
            m_allowanceEmployeeView.Dispose();
            m_manualSalaryAdjustmentView.Dispose();
            m_allowanceDeductionView.Dispose();
        }

        #endregion

        #region Public Methods

        public PayrollActivity Display(DateTime weekEnding)
        {
            // The date fields are set first so they are in place before the dialogs run.
            SetupPayrollActivityRecord(weekEnding);

            WeeklyAllowanceType weeklyAllowanceType = DisplayWeeklyAllowancesView();

            bool employeeDialogResult = false;

            // Manual salary adjustments offer only salary employees; allowances and deductions
            // offer everyone.
            if (weeklyAllowanceType == WeeklyAllowanceType.ManualSalaryAdjustment)
                employeeDialogResult = DisplayAllowanceEmployeeView(true);
            else if (weeklyAllowanceType != WeeklyAllowanceType.None)
                employeeDialogResult = DisplayAllowanceEmployeeView(false);

            if (employeeDialogResult == true)
            {
                IRosterManager roster = IoC.Resolve<IRosterManager>();

                // The roster is looked up by the area that SelectEmployee took from the employee's
                // default area.
                Roster rosterToUse = roster.Retrieve(m_activity.Area.Id, weekEnding);

                if (rosterToUse == null)
                {
                    IRosterCalculator calculator = IoC.Resolve<IRosterCalculator>();

                    rosterToUse = calculator.CreateCompletedRoster(new Area(m_activity.Area), weekEnding);
                }

                m_activity.RosterId = rosterToUse.Id;

                bool postDialogResult = false;

                // Both the Allowance and Deduction results go to the same amount dialog.
                if (weeklyAllowanceType == WeeklyAllowanceType.ManualSalaryAdjustment)
                    postDialogResult = DisplayManualSalaryAdjustmentView();
                else
                    postDialogResult = DisplayAllowanceDeductionView();

                if (postDialogResult == true)
                    return m_activity;
            }

            return null;
        } //End Display

        public void ChangeAllowanceDeductionAmount(decimal amount)
        {
            // The sign comes from the chosen penalty, not from the entered value. Entering -25
            // stores 25 for an allowance and -25 for a deduction.
            if (m_deduction) m_activity.PayItemRate = -1 * Math.Abs(amount);
            else m_activity.PayItemRate = Math.Abs(amount);
        }

        public void ChangeSelectedWeeklyAllowance(Penalty penalty)
        {
            m_selectedPenalty = penalty;
        }

        public void ChangeSelectedEmployee(Employee employee)
        {
            m_selectedEmployee = employee;
        }

        public void ChangeManualSalaryAdjustmentUnits(decimal units)
        {
            m_activity.PayItemUnits = units;
        }

        #endregion

        #region Private Methods

        private void SelectPenalty()
        {
            if (m_selectedPenalty != null)
            {
                // A miscellaneous penalty becomes a manual salary adjustment. Rate, units and
                // target are reset to zero; SelectEmployee later sets the rate, and the adjustment
                // dialog sets the units.
                if (m_selectedPenalty.PenaltyType.Classification == PenaltyClassification.Miscellaneous)
                {
                    //Misc Classification
                    m_activity.PayItemType.Id = ManualSalaryAdjustmentPayItemTypeId;
                    m_activity.PayItemTargetId = 0;
                    m_activity.PayItemRate = 0;
                    m_activity.PayItemUnits = 0;
                    m_activity.PenaltyId = m_selectedPenalty.Id;

                    m_activityDescription = string.Empty;
                    m_deduction = false;
                }
                else
                {

                    //Weekly Allowance

                    m_activity.PayItemType.Id = WeeklyAllowanceDeductionPayItemTypeId;
                    m_activity.PenaltyId = m_selectedPenalty.Id;
                    m_activity.PayItemRate = (decimal)m_selectedPenalty.Field2;
                    m_activity.PayItemUnits = 1M;

                    m_activityDescription = m_selectedPenalty.Description.Trim();
                    if (m_selectedPenalty.IsDeduction) m_deduction = true;
                    else m_deduction = false;
                }
            }
        }

        private void SelectEmployee()
        {
            // This runs only after the employee dialog returns true, and it uses whatever employee
            // the view last reported.
            m_activity.Employee = new SimpleEmployee(m_selectedEmployee);
            m_activity.Area = new SimpleArea(m_selectedEmployee.DefaultArea);

            EmployeeTypeClassification classification = m_employeeManager.RetrieveClassification(
                m_selectedEmployee.Id,
                m_selectedEmployee.DefaultClassification.EmployeeType.Id,
                m_selectedEmployee.DefaultClassification.WageClassification.Id
            );
            
            m_activity.WageClassification = classification.WageClassification.Id;

            // Retrieve the 'ordinary' wage rate for a manual salary adjustment
            if (m_activity.PayItemType.Id == ManualSalaryAdjustmentPayItemTypeId)
            {
                m_activity.PayItemRate = classification.BaseWageRate();
            }

            m_activity.EmployeeTypeWageRateId = classification.EmployeeType.WageRate.Id;
        }

        private void SetupPayrollActivityRecord(DateTime weekEnding)
        {
            // The time of day is dropped, so ApplicableFrom, ApplicableTo and Weekending all fall
            // at midnight on the week-ending day. For example, a 17:30 value becomes 00:00 on the
            // same date.
            DateTime fromTo = new DateTime(weekEnding.Year, weekEnding.Month, weekEnding.Day, 0, 0, 0);

            m_activity.ApplicableFrom = fromTo;
            m_activity.ApplicableTo = fromTo;
            m_activity.ActualIndicator = true;
            m_activity.Weekending = fromTo;
            m_activity.ProcessRecord = 1;
            m_activity.GroupId = m_groupId;

            m_activity.PayItemType.ApprovalMode = PayItemApprovalMode.ApprovalNotRequired;
            m_activity.PayItemType.IsForWeekending = true;
        }

        private bool DisplayAllowanceDeductionView()
        {
            m_allowanceDeductionView.AttachPresenter(this);
            try
            {

                string title = "Allowance";

                // The caption and prompt say "Deduction" when m_deduction is set, otherwise
                // "Allowance".
                if (m_deduction) title = "Deduction";

                m_allowanceDeductionView.Caption = string.Format("{0} Amount", title);
                m_allowanceDeductionView.Description = string.Format("Enter amount for '{0}' {1}", m_activityDescription, title.ToLowerInvariant());
                // The dialog shows a positive amount. Edits return through
                // ChangeAllowanceDeductionAmount, which reapplies the sign.
                m_allowanceDeductionView.Amount = Math.Abs(m_activity.PayItemRate);

                return m_allowanceDeductionView.Display();
            }
            finally
            {
                m_allowanceDeductionView.DetachPresenter();
            }
        }

        private bool DisplayManualSalaryAdjustmentView()
        {
            m_manualSalaryAdjustmentView.AttachPresenter(this);

            try
            {
                // Units typed in this dialog reach the activity through
                // ChangeManualSalaryAdjustmentUnits; the rate was already set by SelectEmployee.
                return m_manualSalaryAdjustmentView.Display();
            }
            finally
            {
                m_manualSalaryAdjustmentView.DetachPresenter();
            }
        }

        private bool DisplayAllowanceEmployeeView(bool salaryOnly)
        {
            m_allowanceEmployeeView.AttachPresenter(this);

            try
            {
                IEnumerable<Employee> employees = m_employeeManager.RetrieveSummaryList(m_groupId, false);

                if (salaryOnly)
                {
                    // Only employees whose WorkType.Id matches WorkTypeCode.Salary are kept. The
                    // work type column is hidden because every remaining row shares it.
                    employees = new Collection<Employee>(employees.Where(o=>o.WorkType.Id==(int)WorkTypeCode.Salary).ToList());

                    m_allowanceEmployeeView.Description = "Salary Employees";
                    m_allowanceEmployeeView.IsWorkTypeColumnVisible = false;
                }
                else
                {
                    m_allowanceEmployeeView.Description = "Employees";
                    m_allowanceEmployeeView.IsWorkTypeColumnVisible = true;
                }


                foreach (Employee employee in employees)
                {
                    m_allowanceEmployeeView.AddEmployee(employee);
                }

                // The grid is sorted once, after every row has been added.
                m_allowanceEmployeeView.SortGrid();

                if (m_allowanceEmployeeView.Display() == true)
                {
                    SelectEmployee();

                    return true;
                }
                else return false;
            }
            finally
            {
                m_allowanceEmployeeView.DetachPresenter();
            }
        }

        private WeeklyAllowanceType DisplayWeeklyAllowancesView()
        {
            
            List<Penalty> allPenalties = new List<Penalty>();
            
            m_weeklyAllowancesView.AttachPresenter(this);
            try
            {
                // Weekly attendance allowances are listed first, then active miscellaneous
                // penalties; SortGrid then reorders the combined list.
                allPenalties.AddRange(
                                m_penaltyManager.RetrievePenalties(PenaltyClassification.AttendanceAllowances)
                                .Where(o => o.Field1 == WeeklyField1Id && o.IsActive == true)
                            );

                allPenalties.AddRange(
                                m_penaltyManager.RetrievePenalties(PenaltyClassification.Miscellaneous)
                                .Where(o => o.IsActive == true)
                            );

                foreach (Penalty penalty in allPenalties) m_weeklyAllowancesView.AddPenalty(penalty);

                m_weeklyAllowancesView.SortGrid();

                if (m_weeklyAllowancesView.Display() == true)
                {
                    SelectPenalty();

                    // The result is derived from the pay item id SelectPenalty just set. If no
                    // penalty was reported, SelectPenalty changes nothing and the id already on
                    // m_activity decides.
                    if (m_activity.PayItemType.Id == ManualSalaryAdjustmentPayItemTypeId)
                        return WeeklyAllowanceType.ManualSalaryAdjustment;

                    else if (m_activity.PayItemType.Id == WeeklyAllowanceDeductionPayItemTypeId)
                    {
                        // Either result leads Display to the amount dialog, whose caption is
                        // chosen from m_deduction itself.
                        if (m_deduction) return WeeklyAllowanceType.Allowance;
                        else return WeeklyAllowanceType.Deduction;
                    }
                }
            }
            finally
            {
                m_weeklyAllowancesView.DetachPresenter();
            }
            
            // This is reached when the dialog is cancelled or the id matches neither known type;
            // Display then returns null.
            return WeeklyAllowanceType.None;
        }

        #endregion
    } //End WageAdjustmentsPresenter
} //End Namespace
