/*
 * Builds a Payline Timesheet for one site, group and period end by turning payroll activities into
 * pay elements and sundries. Import filters activities by site and pay cycle, then routes each one
 * by its penalty's classification. Allowances become pay elements or sundries, special-time and
 * broken-workday penalties are merged per code, and non-casual base hours become plain pay
 * elements. A second pass gives each active casual employee a pay element for default weekly hours
 * minus rostered hours, plus one element per rostered activity. Employee and department codes are
 * cached per Import call and cleared when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Configuration;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    public class PaylinePayrollImporter
    {
        readonly IPayrollInterface m_payrollInterface;
        readonly IPayrollActivityManager m_payrollActivityManager;
        readonly IPenaltyManager m_penaltyManager;
        readonly IEmployeeManager m_employeeManager;
        readonly IConfiguration m_configuration;
        /// <summary>
        /// Set by each Import call before any code lookup; decides whether DepartmentCode returns
        /// real codes or an empty string.
        /// </summary>
        bool m_exportDepartmentCode;

        /// <summary>
        /// Per-import caches of looked-up codes, keyed by area id and employee id; both are emptied
        /// in Import's finally block, so no code carries over from one call to the next.
        /// </summary>
        readonly Dictionary<Guid, string> m_departmentCodes = new Dictionary<Guid, string>();
        readonly Dictionary<Guid, string> m_employeeCodes = new Dictionary<Guid, string>();

        public PaylinePayrollImporter(IPayrollInterface payrollInterface, IConfiguration configuration, IPayrollActivityManager payrollActivityManager, IPenaltyManager penaltyManager, IEmployeeManager employeeManager)
        {
            m_payrollInterface = payrollInterface;
            m_payrollActivityManager = payrollActivityManager;
            m_penaltyManager = penaltyManager;
            m_employeeManager = employeeManager;
            m_configuration = configuration;
        }

        /// <summary>
        /// Returns the cached department code for an area, fetching it from the department code
        /// manager on first use. When department export is off it returns an empty string without
        /// any lookup, so every item gets an empty cost account code.
        /// </summary>
        string DepartmentCode(Guid areaId)
        {
            if (m_exportDepartmentCode)
            {
                if (!m_departmentCodes.ContainsKey(areaId))
                {
                    m_departmentCodes.Add(areaId, m_payrollInterface.DepartmentCodeManager.DepartmentCode(areaId).Code);
                }

                return m_departmentCodes[areaId];
            }

            return string.Empty;
        }

        /// <summary>
        /// Caches employee codes the same way, but without any flag: the lookup happens on the
        /// first request for each employee id.
        /// </summary>
        string EmployeeCode(Guid employeeId)
        {
            if (!m_employeeCodes.ContainsKey(employeeId))
            {
                m_employeeCodes.Add(employeeId, m_payrollInterface.EmployeeCodeManager.EmployeeCode(employeeId));
            }

            return m_employeeCodes[employeeId];
        }


        /// <summary>
        /// Builds the timesheet from activities between the pay-cycle start date and weekending;
        /// the finally block clears the code caches whether the build succeeds or throws.
        /// </summary>
        public Timesheet Import(Guid siteId, Guid groupId, DateTime weekending, bool exportDepartmentCode, PayrollCycle payCycle)
        {
            try
            {
                // Compares the site's configured default cycle with the requested one; the
                // resulting flag is passed to IsValidPayrollCycle for both activities and casual
                // employees.
                var defaultCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
                var isDefaultCycle = payCycle == defaultCycle;

                // Must be assigned before any DepartmentCode call in the loops below.
                m_exportDepartmentCode = exportDepartmentCode;

                var result = new Timesheet
                                 {
                                     ClientId = m_payrollInterface.LocationCodeManager.LocationCode(siteId),
                                     PeriodEnding = weekending,
                                     PayFrequencyCode = payCycle
                                 };

                // All penalties are loaded once, then searched by id for each activity.
                var penalties = m_penaltyManager.RetrievePenalties();
                DateTime eDate = weekending;

                // Derives the start date from weekending, the configured roster cycle start date
                // and the requested pay cycle, so the window length follows the cycle.
                DateTime sDate = DateUtilities.PayrollCycleStartDate(weekending
                                                        , m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate)
                                                        , payCycle);

                // Keeps only activities on the requested site that have ProcessRecord equal to 1
                // and belong to Normal-reporting employees who are valid for this cycle. The query
                // is deferred, so it is evaluated again when casualActivities is enumerated below.
                var activities = m_payrollActivityManager.RetrieveList(sDate, eDate, groupId, CostType.Actual).Where(o => o.Area.SiteId == siteId && o.ProcessRecord == 1 && o.Employee.PayrollReporting == PayrollReporting.Normal && o.Employee.IsValidPayrollCycle(payCycle, isDefaultCycle));

                foreach (PayrollActivity pa in activities)
                {
                    // If no penalty matches the id, the activity goes straight to the base-hours
                    // check at the end of the loop.
                    Penalty penalty = penalties.FirstOrDefault(o => o.Id == pa.PenaltyId);

                    if (penalty != null)
                    {
                        if (penalty.PenaltyType.Classification == PenaltyClassification.GeneralAllowance)
                        {
                            // Allowance activities with pay item type id 0 or 9 are not emitted
                            // here and fall through to the base-hours check below.
                            if (pa.PayItemType.Id != 0 && pa.PayItemType.Id != 9)
                            {
                                // Super guarantee allowances are reported as hours, taken from the
                                // activity's units; other allowances become money sundries.
                                if (penalty.IsSuperGuarantee)
                                {
                                    var payElement = new PayElement
                                    {
                                        EmployeeId = EmployeeCode(pa.Employee.Id),
                                        CostAccountCode = DepartmentCode(pa.Area.Id),
                                        PayElementCode = m_payrollInterface.ItemCodeManager.RetrieveCode(new WageRate(pa.EmployeeTypeWageRateId)
                                                                                            , new WageClassification(pa.WageClassification)
                                                                                            , new Penalty(pa.PenaltyId)
                                                                                            , new DayType(pa.PayItemTargetId, string.Empty)
                                                                                            , pa.PayItemSubTargetId),
                                        Hours = pa.PayItemUnits

                                    };

                                    result.AddEmployee(payElement.EmployeeId).AddCostCenter(payElement.CostAccountCode).AddPayElement(payElement);
                                }
                                else
                                {
                                    // Amount is the absolute value of amount times units, so an
                                    // amount of -12.50 with 2 units gives 25.00; SundryType
                                    // carries the sign instead.
                                    var sundry = new Sundry
                                    {
                                        EmployeeId = EmployeeCode(pa.Employee.Id),
                                        CostAccountCode = DepartmentCode(pa.Area.Id),
                                        SundryCode = m_payrollInterface.ItemCodeManager.RetrieveCode(new WageRate(pa.EmployeeTypeWageRateId)
                                                                                            , new WageClassification(pa.WageClassification)
                                                                                            , new Penalty(pa.PenaltyId)
                                                                                            , new DayType(pa.PayItemTargetId, string.Empty)
                                                                                            , pa.PayItemSubTargetId),
                                        Amount = Math.Abs(pa.PayItemAmount * pa.PayItemUnits)
                                    };

                                    if (penalty.IsDeduction)
                                        sundry.SundryType = SundryType.Deduction;
                                    else
                                        sundry.SundryType = SundryType.Addition;

                                    result.AddEmployee(sundry.EmployeeId).AddCostCenter(sundry.CostAccountCode).AddSundry(sundry);
                                }

                                // Ends handling for this activity, so the base-hours check below
                                // is not reached.
                                continue;
                            }
                        }
                        else if (penalty.PenaltyType.Classification == PenaltyClassification.SpecialTimes || penalty.PenaltyType.Classification == PenaltyClassification.BrokenWorkday)
                        {
                            // For these penalties the hours come from PayItemAmount, not
                            // PayItemUnits.
                            var payElement = new PayElement
                            {
                                EmployeeId = EmployeeCode(pa.Employee.Id),
                                CostAccountCode = DepartmentCode(pa.Area.Id),
                                PayElementCode = m_payrollInterface.ItemCodeManager.RetrieveCode(new WageRate(pa.EmployeeTypeWageRateId)
                                                                                    , new WageClassification(pa.WageClassification)
                                                                                    , new Penalty(pa.PenaltyId)
                                                                                    , new DayType(pa.PayItemTargetId, string.Empty)
                                                                                    , pa.PayItemSubTargetId),
                                Hours = pa.PayItemAmount
                            };

                            // A non-zero Field3 divides the amount, so an amount of 30 with Field3
                            // 2 gives 15 hours; zero leaves the amount unchanged and avoids
                            // dividing by zero.
                            if (penalty.Field3 != 0)
                            {
                                payElement.Hours = payElement.Hours / (decimal)penalty.Field3;
                            }

                            var costCenter = result.AddEmployee(payElement.EmployeeId).AddCostCenter(payElement.CostAccountCode);

                            // Elements with the same code under the same employee and cost center
                            // are merged by adding their hours, so repeated penalties collapse
                            // into one line; the other branches call AddPayElement without this
                            // check.
                            var element = costCenter.PayElements.FirstOrDefault(o => o.PayElementCode == payElement.PayElementCode);
                            if (element != null)
                                element.Hours += payElement.Hours;
                            else
                                costCenter.AddPayElement(payElement);

                            continue;
                        }
                    }

                    // Casual employees are skipped here because their base hours are built in the
                    // casual pass below. Only normal, overtime, hours-under and roster-pattern
                    // items are emitted, with units as hours.
                    if (pa.Employee.WorkTypeId != (int)WorkTypeCode.Casual && (pa.PayItemType.Id == PayItemType.Normal || pa.PayItemType.Id == PayItemType.Overtime || pa.PayItemType.Id == PayItemType.HoursUnder || pa.PayItemType.Id == PayItemType.RosterPattern))
                    {
                        var payElement = new PayElement
                        {
                            EmployeeId = EmployeeCode(pa.Employee.Id),
                            CostAccountCode = DepartmentCode(pa.Area.Id),
                            PayElementCode = m_payrollInterface.ItemCodeManager.RetrieveCode(new WageRate(pa.EmployeeTypeWageRateId)
                                                                                , new WageClassification(pa.WageClassification)
                                                                                , new Penalty(pa.PenaltyId)
                                                                                , new DayType(pa.PayItemTargetId, string.Empty)
                                                                                , pa.PayItemSubTargetId),
                            Hours = pa.PayItemUnits
                        };

                        result.AddEmployee(payElement.EmployeeId).AddCostCenter(payElement.CostAccountCode).AddPayElement(payElement);
                    }

                }

                // Casual employees come from the group's active list, so a casual with no
                // activities still gets a pay element for default hours. Each one must have this
                // site as default area and be valid for this cycle.
                var employeeList = m_employeeManager.RetrieveActiveEmployeeList(groupId).Where(o => o.WorkType.Id == (int)WorkTypeCode.Casual && o.DefaultArea.SiteId == siteId && o.IsValidPayrollCycle(payCycle, isDefaultCycle));

                // Reuses the filtered activity query, narrowed to casual employees.
                var casualActivities = activities.Where(o => o.Employee.WorkTypeId == (int)WorkTypeCode.Casual);

                foreach (var emp in employeeList)
                {
                    var casualTime = casualActivities.Where(o => o.Employee.Id == emp.Id && o.PayItemType.Id == PayItemType.RosterPattern);

                    // Only roster-pattern activities count toward rostered hours.
                    decimal rosteredHours = casualTime.Sum(o => o.PayItemUnits);

                    // Hours is the weekly default minus rostered hours, so a default of 38 with 30
                    // rostered gives 8. Rostering more than the default gives a negative value,
                    // such as 38 - 40 = -2.
                    var payElement = new PayElement
                    {
                        EmployeeId = EmployeeCode(emp.Id),
                        CostAccountCode = DepartmentCode(emp.DefaultArea.Id),
                        Hours = (decimal)emp.WorkingHours.DefaultHoursPerWeek - rosteredHours
                    };

                    // Without a default classification, the element's code stays unset.
                    var wageClassification = m_employeeManager.RetrieveDefaultClassification(emp.Id);
                    if (wageClassification != null)
                        payElement.PayElementCode = wageClassification.WageClassification.PayrollCode;

                    result.AddEmployee(payElement.EmployeeId).AddCostCenter(payElement.CostAccountCode).AddPayElement(payElement);

                    // When rostered hours sum to zero, only the remainder element is added.
                    if (rosteredHours != 0)
                    {
                        foreach (var c in casualTime)
                        {
                            var casPayElement = new PayElement
                            {
                                EmployeeId = payElement.EmployeeId,
                                CostAccountCode = payElement.CostAccountCode,
                                Hours = c.PayItemUnits
                            };

                            // Each per-activity code is built from the classification's wage rate,
                            // an empty Penalty, the activity's day type target and sub-target 0.
                            // The remainder element instead uses the classification's payroll code
                            // directly.
                            if (wageClassification != null)
                                casPayElement.PayElementCode = m_payrollInterface.ItemCodeManager.RetrieveCode(wageClassification.EmployeeType.WageRate
                                                                                , wageClassification.WageClassification
                                                                                , new Penalty()
                                                                                , new DayType(c.PayItemTargetId, string.Empty)
                                                                                , 0);

                            result.AddEmployee(casPayElement.EmployeeId).AddCostCenter(casPayElement.CostAccountCode).AddPayElement(casPayElement);
                        }
                    }
                }

                return result;
            }
            finally
            {
                // Clearing here keeps one import's codes out of the next, even after an exception.
                m_employeeCodes.Clear();
                m_departmentCodes.Clear();
            }
        }


    }
}
