/*
 * Builds the payroll export records for one group and pay period from two sources. First, a single
 * SQL query reads the actual payroll activity rows for employees that match fixed payroll
 * reporting and work type filters. Each row becomes a record, and its item code is resolved inside
 * the database. Second, for salaried employees on normal payroll reporting, it creates one record
 * per day from their standard working-hours pattern, less any leave taken that day, plus one
 * record per paid leave day processed in the period. Configuration supplies the cycle start, week
 * numbering and default cycle. The injected payroll interface supplies employee, department and
 * item codes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight
{
    /// <summary>
    /// Inherits GetConnection, which supplies the connection for the activity query; all other data
    /// comes from the injected managers.
    /// </summary>
    public class MyobAccountRightPayrollImporter : BaseDBManager
    {
        #region Private Variables
        /// <summary>
        /// Each dependency is set once in the constructor and only read afterwards, so later code
        /// uses them without null checks.
        /// </summary>
        private IConfiguration m_configuration = null;
        private IWorkingHoursManager m_workingHours;
        private IEmployeeManager m_employeeManager;
        private IWageRateManager m_wageRateManager;
        private IPayrollInterface m_payrollInterface;
        private ICalendarManager m_calendarManager;
        private IEmployeeTypeManager m_employeeTypeManager;
        #endregion

        #region Constructor
        /// <summary>
        /// Checks and stores each dependency in turn; the first null argument raises
        /// ArgumentNullException and no instance is created.
        /// </summary>
        public MyobAccountRightPayrollImporter(IPayrollInterface payrollInterface,
            IConfiguration configuration, 
            IWorkingHoursManager workingHoursManager,
            IEmployeeManager employeeManager,
            IWageRateManager wageRateManager,
            ICalendarManager calendarManager,
            IEmployeeTypeManager employeeTypeManager)
        {

            if (payrollInterface == null)
                throw new ArgumentNullException( "payrollInterface" );
            m_payrollInterface = payrollInterface;

            if (configuration == null)
                throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (workingHoursManager == null)
                throw new ArgumentNullException("workingHoursManager");
            m_workingHours = workingHoursManager;

            if (employeeManager == null)
                throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;

            if (wageRateManager == null)
                throw new ArgumentNullException("wageRateManager");
            m_wageRateManager = wageRateManager;

            if (calendarManager == null)
                throw new ArgumentNullException("calendarManager");
            m_calendarManager = calendarManager;

            if (employeeTypeManager == null)
                throw new ArgumentNullException("EmployeeTypeManager");
            m_employeeTypeManager = employeeTypeManager;
        }
        #endregion

        #region Import Payroll
        /// <summary>
        /// Returns one fully built list: activity rows come first, then the normal-hours and leave
        /// records for each employee in turn. The list is empty when no activity rows match and no
        /// qualifying salaried employee has a working-hours entry in the lookup.
        /// </summary>
        public IEnumerable<PayrollExportRecord> ImportPayrollForMyobAccountRight(Guid groupId, DateTime weekending, PayrollCycle payCycle)
        {
            // Activity rows stored with cycle id 0 belong to this export only when the requested
            // payCycle equals the configured default. When it does, the query returns both the
            // rows tagged with that cycle and the untagged rows.
            PayrollCycle defaultCycle = (PayrollCycle)m_configuration.GetInt( SiteSettingConfigSwitches.PayrollCycle );
            bool isDefault = payCycle == defaultCycle;
            
            // The period runs from the cycle start, derived from weekending and the roster cycle
            // start date, through weekending itself; the daily loop below includes both ends.
            DateTime startDate = DateUtilities.PayrollCycleStartDate(weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), payCycle);
            DateTime endDate = weekending;
            // Locates weekending within the multi-week roster. Missing settings fall back to a
            // 1950-01-01 cycle start, a one-week working cycle and Monday as the first day.
            int standardWeekNumber = DateUtilities.StandardWeekNumber(weekending, 
                                                             m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate,
                                                                                                new DateTime(1950,1,1)),
                                                             m_configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount, 1),
                                                             m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek,
                                                                                                 DayOfWeek.Monday));
            List<PayrollExportRecord> records = new List<PayrollExportRecord>();

            #region Retrieve overwage amounts

            // The connection is opened only for the activity query and is closed before any
            // manager is called.
            using( DbConnection conn = GetConnection() )
            {
                conn.Open();

                using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                {
                    // BETWEEN includes both dates, and only the date part of each bound is passed.
                    // ActItemCode is resolved per row by a database function from the wage rate,
                    // classification, penalty, pay item targets and this payroll application's id.
                    cmd.CommandText = @"SELECT *,
                                            dbo.RetrieveItemCode(WageRate.Id, wrd.Id, PenaltyId,PayItemTargetId,PayItemSubTargetId,@ApplicationId) as ActItemCode, 
                                            PayrollActivity.ApplicableFrom, PayrollActivity.ApplicableTo FROM PayrollActivity 
                                            INNER JOIN Employee ON Employee.Id=PayrollActivity.EmployeeId
                                            INNER JOIN WageRate ON WageRate.Id = PayrollActivity.EmployeeTypeWageRateId
                                            INNER JOIN WageRateDetail wrd ON wrd.Id = PayrollActivity.ClassificationId
                                            LEFT JOIN RosterDetail ON RosterDetail.Id = PayrollActivity.RosterDetailId
                                            LEFT JOIN Penalty ON Penalty.Id = PayrollActivity.PenaltyId
                                            WHERE PayrollActivity.GroupId=@GroupId AND PayrollActivity.WeekendingDate BETWEEN @StartDate AND @EndDate
                                            AND ActualsInd=1 AND COALESCE(ProcessRecord,1) = 1 AND Employee.PayrollReportingID = 47 AND Employee.WorkTypeId <> 1
                                            AND (PayrollCycleId=@CycleId OR (PayrollCycleId=0 AND @IsDefault=1))";

                    DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);
                    DBUtilities.CreateParameter(cmd, "@StartDate", DbType.Date, startDate.Date);
                    DBUtilities.CreateParameter(cmd, "@EndDate", DbType.Date, endDate.Date);
                    DBUtilities.CreateParameter(cmd, "@CycleId", DbType.Int32, payCycle);
                    DBUtilities.CreateParameter(cmd, "@DefaultCycleId", DbType.Int32, defaultCycle);
                    DBUtilities.CreateParameter(cmd, "@IsDefault", DbType.Boolean, isDefault);
                    DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, m_payrollInterface.Identification.ApplicationId);

                    using (DbDataReader dr = cmd.ExecuteReader())
                    {
                        while(dr.Read())
                        {
                            PayrollExportRecord record = new PayrollExportRecord();

                            record.PeriodEnding = weekending;
                            record.ProRataTax = false;
                            // Amount and Rate are exported as absolute values, so a stored -25.00
                            // becomes 25.00, while Quantity keeps its sign.
                            record.Amount = Math.Abs(DBUtilities.ValueAsDecimal(dr, "PayItemAmount"));
                            record.Rate = Math.Abs(DBUtilities.ValueAsDecimal(dr, "PayItemRate"));
                            record.Quantity = DBUtilities.ValueAsDecimal(dr, "PayItemUnits");
                            
                            // When this flag is set, Quantity carries the rate instead of the
                            // units; for example, rate 30 and units 8 export a quantity of 30.
                            if (DBUtilities.ValueAsBoolean(dr, "IsUnitsExportedAsDollarAmount")) {
                                record.Quantity = record.Rate;
                            }

                            record.EmployeeCode = m_payrollInterface.EmployeeCodeManager.EmployeeCode(DBUtilities.ValueAsUniqueIdentifier(dr, "EmployeeId"));
                            record.ItemCode = DBUtilities.ValueAsString(dr, "ActItemCode");
                            record.Comment = string.Empty;
                            record.FirstName = DBUtilities.ValueAsString(dr, "FirstName");
                            record.LastName = DBUtilities.ValueAsString(dr, "LastName");
                            // The department comes from the activity row's own area, not from the
                            // employee's default area.
                            record.DepartmentCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(DBUtilities.ValueAsUniqueIdentifier(dr, "AreaId")).Code;
                            record.ApplicableFrom = DBUtilities.ValueAsDateTime(dr, "ApplicableFrom");
                            record.ApplicableTo = DBUtilities.ValueAsDateTime(dr, "ApplicableTo");
                            record.RosterDetailDate = DBUtilities.ValueAsDateTime(dr, "RosterDetailDate");

                            // A row whose roster date reads back as DateTime.MinValue is dated at
                            // weekending, so every record has a day.
                            if (record.RosterDetailDate == DateTime.MinValue)
                                record.RosterDetailDate = weekending;

                            records.Add(record);
                        }    
                    }    
                }

                conn.Close();
            }

            #endregion

            #region Retrieve normal hours amounts

            // retrieve working hours lookup
            IDictionary<Guid, Collection<WorkingHoursDetail>> workingHoursLookup = m_workingHours.RetrieveWorkingHoursLookup();

            // select employees who are MYOB employees
            IEnumerable<Employee> employees = m_employeeManager.RetrieveSummaryList(groupId, false)
                .Where(o => o.WorkType.Id == (int)WorkTypeCode.Salary && o.PayrollReporting == PayrollReporting.Normal); // MYOB employees only

            // Employee types and wage classifications are loaded once and searched in memory when
            // each generated record needs an item code.
            Collection<EmployeeType> employeeTypes = m_employeeTypeManager.RetrieveList();
            Collection<WageClassification> wageClassifications = m_wageRateManager.RetrieveWageClassificationList();

            // With no qualifying salaried employees, no calendar is fetched and only the activity
            // records are returned.
            if (employees.Any())
            {
                // retrieve calendar for entire date range
                IEnumerable<CalendarEmployee> calendarDays = m_calendarManager.RetrieveEmployeeCalendars(groupId, startDate, endDate);

                // The employee's working hours are replaced with the fully retrieved entry first,
                // and the lookup check then uses that entry's Id. Employees with no lookup entry
                // get neither normal-hours nor leave records.
                foreach (Employee emp in employees)
                {
                    // populate employee's working hours
                    emp.WorkingHours = m_workingHours.Retrieve(emp.WorkingHours.Id);
                    
                    // all calendar days for employee
                    List<CalendarEmployee> empCalendarDays = calendarDays.Where(o => o.Employee.Id == emp.Id).ToList();

                    // get employee code
                    string empCode = m_payrollInterface.EmployeeCodeManager.EmployeeCode( emp.Id );

                    // step through the date range
                    if (workingHoursLookup.ContainsKey(emp.WorkingHours.Id))
                    {
                        // The single rosterCycleId selects one week of the employee's repeating
                        // pattern, and that same week is used for every day in the loop and for
                        // every leave day.
                        Collection<WorkingHoursDetail> empWorkingHours = workingHoursLookup[emp.WorkingHours.Id];
                        
                        // create normal hours records
                        int rosterCycleId = DateUtilities.StandardWeekToRosterCycle(emp.WorkingHours.WeekCycleCount, standardWeekNumber);
                        
                        // employee department
                        string deptCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(emp.DefaultArea.Id).Code;

                        // Walks each date from startDate to endDate inclusive; a seven-day period
                        // gives seven iterations and at most one record per day.
                        DateTime empStartDate = startDate;
                        while (empStartDate <= endDate)
                        {
                            // Only the Normal category entry for the matching weekday and roster
                            // week counts; a day without one, or with zero normal hours, produces
                            // nothing.
                            WorkingHoursDetail workingHoursByDate = empWorkingHours.FirstOrDefault(o => o.DayOfWeek == empStartDate.DayOfWeek
                                                                                            && o.RosterCycleId == rosterCycleId
                                                                                            && o.Category.Id == WorkingHoursCategory.Normal.Id);
                            if (workingHoursByDate != null && workingHoursByDate.NormalHours > 0)
                            {
                                // get the hours worked during this date for this employee
                                decimal hoursWorked = workingHoursByDate.NormalHours;

                                if (hoursWorked != 0)
                                {
                                    // now, deduct any hours leave duing this date
                                    CalendarEmployee leave = empCalendarDays.Where(o => o.CalendarDate == empStartDate).FirstOrDefault();
                                    // Only the first calendar entry on that date is used. Full-day
                                    // leave removes all of the day's hours, and part-day leave
                                    // removes its minutes; for example, 7.6 normal hours with 120
                                    // minutes of leave leaves 7.6 - 2 = 5.6.
                                    if (leave != null)
                                    {
                                        if (leave.NotAvailable.IsFullDay)
                                            hoursWorked = 0; // employee has taken leave the whole day
                                        else
                                            hoursWorked -= leave.NotAvailable.PartDayLeaveMinutes / 60.0m;
                                    }

                                    // Part-day leave equal to or longer than the normal hours
                                    // leaves zero or less, and no record is written for that day.
                                    if (hoursWorked > 0)
                                    {
                                        PayrollExportRecord record = new PayrollExportRecord();
                                        record.PeriodEnding = weekending;
                                        record.ProRataTax = false;
                                        // Amount and Quantity both hold hours here, while Rate
                                        // holds the employee's salary hourly rate.
                                        record.Amount = hoursWorked;
                                        record.Rate = emp.SalaryHourlyRate;
                                        record.Quantity = hoursWorked;
                                        // The item code stays unset when either the default wage
                                        // classification or the employee type is missing from the
                                        // preloaded lists. Otherwise it is looked up with an empty
                                        // penalty and a zero day type.
                                        WageClassification wageClassification = wageClassifications.Where(o => o.Id == emp.DefaultClassification.WageClassification.Id).FirstOrDefault();
                                        record.EmployeeCode = empCode;
                                        if (wageClassification != null)
                                        {
                                            EmployeeType employeeType = employeeTypes.Where(o => o.Id == emp.DefaultClassification.EmployeeType.Id).FirstOrDefault();
                                            if(employeeType!=null)
                                             record.ItemCode = m_payrollInterface.ItemCodeManager.RetrieveCode(employeeType.WageRate,wageClassification,new Core.Penalties.Penalty(),new DayType(0,string.Empty), 0 );
                                        }
                                        record.Comment = string.Empty;
                                        record.FirstName = emp.FirstName;
                                        record.LastName = emp.LastName;
                                        record.DepartmentCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(emp.DefaultArea.Id).Code;
                                        // The worked period is placed from 09:00 on the day, so
                                        // 5.6 hours ends at 14:36.
                                        record.ApplicableFrom = new DateTime( empStartDate.Year, empStartDate.Month, empStartDate.Day, 9, 0,0,0);
                                        record.ApplicableTo = record.ApplicableFrom.AddHours((double)hoursWorked);
                                        record.RosterDetailDate = empStartDate;
                                        records.Add(record);
                                    }
                                }
                            }

                            empStartDate = empStartDate.AddDays(1);
                        }

                        #region Leave Hours

                        // Paid leave is chosen by the week it was processed in, between startDate
                        // and endDate, rather than by its calendar date.
                        var leaves = empCalendarDays.Where(o => o.NotAvailable.IsPaid && o.ProcessedInWeekending.Between(startDate, endDate));

                        foreach (CalendarEmployee calendarDay in leaves)
                        {
                            decimal leaveHours = 0m;

                            // Leave hours depend on the Normal entry for the leave day's weekday
                            // in the current roster week; without that entry the leave day is
                            // skipped.
                            WorkingHoursDetail workingHoursByDate = empWorkingHours.FirstOrDefault(o => o.DayOfWeek == calendarDay.CalendarDate.DayOfWeek
                                                                                          && o.RosterCycleId == rosterCycleId
                                                                                          && o.Category.Id == WorkingHoursCategory.Normal.Id);
                            if (workingHoursByDate != null)
                            {
                                // Full-day leave pays the pattern's LeaveHours for that weekday.
                                // Part-day leave pays its minutes divided by 60; for example, 90
                                // minutes gives 1.5 hours.
                                if (calendarDay.NotAvailable.IsFullDay)
                                {
                                    leaveHours = workingHoursByDate.LeaveHours;
                                }
                                else
                                {
                                    leaveHours = calendarDay.NotAvailable.PartDayLeaveMinutes / 60.0m;
                                }

                                if (leaveHours != 0)
                                {
                                    PayrollExportRecord record = new PayrollExportRecord();
                                    record.PeriodEnding = weekending;
                                    record.ProRataTax = false;
                                    record.Amount = leaveHours;
                                    record.Rate = emp.SalaryHourlyRate;
                                    record.Quantity = leaveHours;
                                    WageClassification wageClassification = wageClassifications.Where(o => o.Id == emp.DefaultClassification.WageClassification.Id).FirstOrDefault();
                                    record.EmployeeCode = empCode;
                                    // Here the item code uses the leave's own day type, and the
                                    // wage rate is reached through the employee's default
                                    // classification.
                                    if (wageClassification != null)
                                        record.ItemCode = m_payrollInterface.ItemCodeManager.RetrieveCode(emp.DefaultClassification.EmployeeType.WageRate, wageClassification,new Core.Penalties.Penalty(), calendarDay.NotAvailable.DayType, 0);
                                    record.Comment = string.Empty;
                                    record.FirstName = emp.FirstName;
                                    record.LastName = emp.LastName;
                                    // The department comes from the leave entry's area rather than
                                    // from the employee's default area.
                                    record.DepartmentCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(calendarDay.NotAvailable.Area.Id).Code;
                                    record.ApplicableFrom = new DateTime(calendarDay.CalendarDate.Year, calendarDay.CalendarDate.Month, calendarDay.CalendarDate.Day, 9, 0, 0, 0);
                                    record.ApplicableTo = record.ApplicableFrom.AddHours((double)leaveHours);
                                    record.RosterDetailDate = calendarDay.CalendarDate;
                                    records.Add(record);
                                }
                            }
                        }
                        #endregion
                    }
                }

            }
            #endregion

            return records;
        }
        #endregion
    }
}
