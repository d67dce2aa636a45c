using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Rosters
{
    /// <summary>
    /// Calculates rosters: loads a week's (or roster cycle's) rosters into a PayrollContainer
    /// through the PayrollPreprocesser and costs them with the ShiftPayrollEngine. Saving the
    /// costs writes the container's payroll activities for the week and the wages per area and
    /// hour (AreaHourlyWages) of the container's cost type.
    /// </summary>
    public class RosterCalculator : IRosterCalculator
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RosterCalculator));

        private PayrollPreprocesser m_preprocesser;
        private ShiftPayrollEngine m_payrollEngine;
        private IRosterManager m_rosterManager;
        private IPayrollActivityManager m_payrollActivityManager;
        private IAreaHourlyWagesManager m_areaHourlyWagesManager;
        private IWeeklyStatusManager m_weeklyStatusManager;
        private ISiteTargetReader m_siteTargetReader;

        public RosterCalculator(PayrollPreprocesser preprocesser,
            ShiftPayrollEngine payrollEngine,
            IRosterManager rosterManager,
            IPayrollActivityManager payrollActivityManager,
            IAreaHourlyWagesManager areaHourlyWagesManager,
            IWeeklyStatusManager weeklyStatusManager,
            ISiteTargetReader siteTargetReader)
        {
            if (preprocesser == null) throw new ArgumentNullException("preprocesser");
            if (payrollEngine == null) throw new ArgumentNullException("payrollEngine");
            if (rosterManager == null) throw new ArgumentNullException("rosterManager");
            if (payrollActivityManager == null) throw new ArgumentNullException("payrollActivityManager");
            if (areaHourlyWagesManager == null) throw new ArgumentNullException("areaHourlyWagesManager");
            if (weeklyStatusManager == null) throw new ArgumentNullException("weeklyStatusManager");
            if (siteTargetReader == null) throw new ArgumentNullException("siteTargetReader");

            m_preprocesser = preprocesser;
            m_payrollEngine = payrollEngine;
            m_rosterManager = rosterManager;
            m_payrollActivityManager = payrollActivityManager;
            m_areaHourlyWagesManager = areaHourlyWagesManager;
            m_weeklyStatusManager = weeklyStatusManager;
            m_siteTargetReader = siteTargetReader;
        }

        #region Containers

        /// <summary>
        /// The rosters of the group's roster cycle that ends on weekending, costed.
        /// </summary>
        public PayrollContainer CalculateContainer(Guid userId, DateTime weekending, Guid groupId, CostType costType)
        {
            PayrollContainer container = m_preprocesser.Preprocess(userId, weekending, groupId, costType);
            m_payrollEngine.Calculate(container);
            return container;
        }

        /// <summary>
        /// One roster, costed.
        /// </summary>
        public PayrollContainer CalculateContainer(Guid userId, Guid rosterId, DateTime weekending, Guid groupId, CostType costType)
        {
            PayrollContainer container = m_preprocesser.Preprocess(userId, rosterId, weekending, groupId, costType);
            m_payrollEngine.Calculate(container);
            return container;
        }

        /// <summary>
        /// The group's roster cycle for an export of one site: employees are costed over all of
        /// the group's rosters (their hours elsewhere count towards overtime), and the caller
        /// picks out the site's shifts.
        /// </summary>
        public PayrollContainer CalculateContainer(Guid userId, DateTime weekending, Guid groupId, CostType costType, Guid siteId)
        {
            log.DebugFormat("Calculating roster cycle {0} of group {1} for site {2}", weekending, groupId, siteId);
            return CalculateContainer(userId, weekending, groupId, costType);
        }

        #endregion

        #region Rosters

        public Roster CreateRoster(Area area, DateTime weekending, RosterStatus rosterStatus)
        {
            if (area == null) throw new ArgumentNullException("area");

            SiteTarget siteTarget = m_siteTargetReader.RetrieveSiteTargetForArea(area.Id);
            if (siteTarget == null && area.SiteId != Guid.Empty)
            {
                siteTarget = m_siteTargetReader.RetrieveSiteTargetForArea(area.SiteId);
            }

            return m_rosterManager.Create(area, weekending, rosterStatus, siteTarget);
        }

        public Roster CreateCompletedRoster(Area area, DateTime weekending)
        {
            return CreateRoster(area, weekending, RosterStatus.Completed);
        }

        /// <summary>
        /// Activates the roster (its actual times are worked from now on) and saves its costs.
        /// </summary>
        public bool ActivateRoster(Roster roster, PayrollContainer container)
        {
            m_rosterManager.Activate(roster);
            roster.IsActivated = true;
            return RecalculateCosts(roster, container);
        }

        /// <summary>
        /// Completes and locks the roster and saves its costs.
        /// </summary>
        public bool CompleteRoster(Roster roster, PayrollContainer container)
        {
            m_rosterManager.Complete(roster, true);
            roster.RosterStatus = RosterStatus.Completed;
            return RecalculateCosts(roster, container);
        }

        public WeeklyStatus CheckWeeklyStatus(DateTime weekending, Guid groupId)
        {
            WeeklyStatus weeklyStatus = m_weeklyStatusManager.Retrieve(weekending, groupId);
            if (weeklyStatus == null)
            {
                weeklyStatus = new WeeklyStatus(groupId, weekending);
                weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.Pending;
                m_weeklyStatusManager.Create(weeklyStatus);
            }
            return weeklyStatus;
        }

        #endregion

        #region Costs

        /// <summary>
        /// Saves the budget (forecast) payroll of the week.
        /// </summary>
        public bool Forecast(PayrollContainer container)
        {
            return SavePayroll(container);
        }

        /// <summary>
        /// Saves the actual payroll of the week for processing.
        /// </summary>
        public bool Process(PayrollContainer container)
        {
            return SavePayroll(container);
        }

        public bool RecalculateCosts(PayrollContainer container)
        {
            m_payrollEngine.Calculate(container);
            SaveAreaHourlyWages(container);
            return true;
        }

        public bool RecalculateCosts(Roster roster, PayrollContainer container)
        {
            m_payrollEngine.Calculate(container);
            SaveAreaHourlyWages(roster, container);
            return true;
        }

        public void SaveAreaHourlyWages(PayrollContainer container)
        {
            m_areaHourlyWagesManager.DeleteForGroupWeekending(container.GroupId, container.WeekendingDate, container.CostType);
            SaveAreaHourlyWages(container, Payroll(container));
        }

        public void SaveAreaHourlyWages(Roster roster, PayrollContainer container)
        {
            m_areaHourlyWagesManager.Delete(roster.Id, container.WeekendingDate, container.CostType);
            SaveAreaHourlyWages(container, Payroll(container).Where(o => o.RosterId == roster.Id));
        }

        private bool SavePayroll(PayrollContainer container)
        {
            WeeklyStatus weeklyStatus = CheckWeeklyStatus(container.WeekendingDate, container.GroupId);
            m_payrollActivityManager.Save(container, Payroll(container).ToList(), weeklyStatus);
            SaveAreaHourlyWages(container);
            return true;
        }

        /// <summary>
        /// Every payroll activity the engine calculated for the container's employees.
        /// </summary>
        private static IEnumerable<PayrollActivity> Payroll(PayrollContainer container)
        {
            return from employee in container.Employees
                   from date in employee.PayrollDates
                   from detail in date.Summary
                   from activity in detail.Payroll
                   select activity;
        }

        /// <summary>
        /// Sums the activities' amounts per area and starting hour and saves each sum.
        /// </summary>
        private void SaveAreaHourlyWages(PayrollContainer container, IEnumerable<PayrollActivity> payroll)
        {
            DateTime weekending = container.WeekendingDate.Date;
            var hours = from activity in payroll
                        where activity.Area != null && activity.Area.Id != Guid.Empty && activity.ApplicableFrom != DateTime.MinValue
                        group activity by new
                        {
                            AreaId = activity.Area.Id,
                            Hour = activity.ApplicableFrom.Date.AddHours(activity.ApplicableFrom.Hour)
                        } into g
                        select new { g.Key.Hour, Area = g.First().Area, Wages = g.Sum(o => o.PayItemAmount) };

            foreach (var hour in hours)
            {
                AreaHourlyWages wages = new AreaHourlyWages();
                wages.Area = hour.Area;
                wages.Hour = hour.Hour;
                wages.TotalWages = hour.Wages;
                wages.ActualsIndicator = container.CostType == CostType.Actual;
                wages.GroupId = container.GroupId;
                // the weekending of the week (of the roster cycle) that the hour falls in
                wages.Weekending = hour.Hour.Date > weekending
                    ? weekending
                    : weekending.AddDays(-7 * ((weekending - hour.Hour.Date).Days / 7));
                m_areaHourlyWagesManager.Save(wages);
            }
        }

        #endregion
    }
}
