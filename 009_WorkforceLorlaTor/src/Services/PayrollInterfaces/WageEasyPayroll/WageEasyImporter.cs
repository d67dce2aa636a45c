/*
 * Builds WageEasy time cards from one week's payroll container. Import picks employees by
 * reporting mode and payroll cycle, then finds or creates each one's card by employee code. It
 * adds allowances, public holidays and either shifts or leave. Salaried employees get shifts built
 * from their rostered working hours, less leave taken. Other employees get shifts from their
 * actual worked time. Import refills the classification cache that RetrieveAllowances and the
 * pay-rate lookups read, so it must run before those lookups. The caller's time card collection is
 * changed in place and TotalHours keeps growing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.AttendanceRecord;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll;
using Shift = Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll.Shift;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class WageEasyImporter
    {
        private readonly ICalendarManager m_calendarManager;
        private readonly IPayrollInterface m_payrollInterface;
        private readonly IPayrollActivityManager m_payrollActivityManager;        
        private readonly IWageRateManager m_wageRateManager;
        private readonly RENDALOR.Configuration.IConfiguration m_configuration;
        /// <summary>
        /// Classification cache, empty until Import clears and reloads it. Import reads it directly
        /// for pay-rate codes, and RetrieveAllowances reads it when Import calls it. Any lookup
        /// before Import runs finds nothing.
        /// </summary>
        private readonly Collection<WageClassification> m_classifications = new Collection<WageClassification>();
        private readonly IWorkingHoursManager m_workingHoursManager;
        private readonly IPenaltyManager m_penaltyManager;
        
        private static readonly ILog log = LogManager.GetLogger(typeof(WageEasyImporter));

        public WageEasyImporter(IPayrollInterface payrollInterface, RENDALOR.Configuration.IConfiguration configuration, IPayrollActivityManager payrollActivityManager, ICalendarManager publicCalendar, IWageRateManager wageRateManager, IWorkingHoursManager workingHoursManager, IPenaltyManager penaltyManager)
        {            
            m_payrollInterface = payrollInterface;
            m_payrollActivityManager = payrollActivityManager;
            m_calendarManager = publicCalendar;            
            m_wageRateManager = wageRateManager;
            m_configuration = configuration;
            m_workingHoursManager = workingHoursManager;
            m_penaltyManager = penaltyManager;
        }

        /// <summary>
        /// Collects the employee's actual-cost payroll activities for the group's week that have
        /// ProcessRecord 1 and pay item type 2 or 4. Each activity becomes an allowance, and
        /// allowances that share an allowance number are merged into one.
        /// </summary>
        private IEnumerable<Allowance> RetrieveAllowances(Guid employeeId, DateTime weekEnding, Guid groupId)
        {
            List<Allowance> allowances = new List<Allowance>();

            IEnumerable<PayrollActivity> activities = m_payrollActivityManager.RetrieveList(new WeeklyStatus(groupId, weekEnding), CostType.Actual).Where(o => o.Employee.Id == employeeId && o.ProcessRecord == 1 && (o.PayItemType.Id == 2 || o.PayItemType.Id == 4));
            // Where is deferred, so each Any call below enumerates the penalty list returned here
            // again and filters it again.
            IEnumerable<Penalty> penalties = m_penaltyManager.RetrievePenalties().Where(o => o.IsUnitsExportedAsDollarAmount);

            foreach (PayrollActivity activity in activities)
            {
                Allowance allowance = new Allowance();

                // Activities whose penalty exports units as a dollar amount are sent as units; all
                // others are sent as amounts. The absolute value turns negative entries into
                // positive ones, so units of -3 are sent as 3.
                if (penalties.Any(o => o.Id == activity.PenaltyId))
                {
                    allowance.IsUnit = true;
                    allowance.Value = Math.Abs(activity.PayItemUnits);
                }
                else
                {
                    allowance.IsUnit = false;
                    allowance.Value = Math.Abs(activity.PayItemAmount);
                }

                // If the classification is not in the cache, AllowanceNumber keeps its default
                // value. All such activities then match one another in the merge below.
                WageClassification classification = m_classifications.FirstOrDefault(o => o.Id == activity.WageClassification);                    
                    
                if (classification != null)
                {
                    allowance.AllowanceNumber = m_payrollInterface.ItemCodeManager.RetrieveCode(new WageRate(activity.EmployeeTypeWageRateId), classification, new Penalty(activity.PenaltyId, string.Empty), new DayType(activity.PayItemTargetId, string.Empty), activity.PayItemSubTargetId);
                }                    
                  
                // Merges by allowance number. For example, two activities with the same code and
                // values 10 and 5 give a single allowance of 15. The merged entry keeps the IsUnit
                // flag of the first activity seen.
                Allowance extraAllowance = allowances.FirstOrDefault(o => o.AllowanceNumber == allowance.AllowanceNumber);

                if (extraAllowance != null)
                {
                    extraAllowance.Value += allowance.Value;
                }
                else
                {
                    allowances.Add(allowance);
                }
            }

            return allowances;
        }
        
        public void Import(Collection<TimeCard> timeCards, PayrollContainer container, bool includeLeave, bool includePayRate, PayrollCycle payrollCycle)
        {
            // The standard week number for the week ending date is derived from the configured
            // roster cycle start date, week count and start day, each with a fallback default.
            // Salary shifts use it below to choose the roster cycle week.
            int standardWeekNumber = DateUtilities.StandardWeekNumber(container.WeekendingDate, m_configuration.GetValue(SiteSettingConfigSwitches.RosterCycleStartDate, new DateTime(1950, 1, 1)), m_configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount, 1),  m_configuration.GetValue(SiteSettingConfigSwitches.StartDayOfWeek, DayOfWeek.Monday));
            // Reloaded on every call so that classification lookups match the wage rate manager's
            // current list.
            m_classifications.Clear();
            m_classifications.AddRange(m_wageRateManager.RetrieveWageClassificationList());
            var workingHoursLookup = m_workingHoursManager.RetrieveWorkingHoursLookup();

            PayrollCycle defaultPayrollCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            bool isDefaultCycle = payrollCycle == defaultPayrollCycle;

            // Only employees with Normal payroll reporting are taken. Employees on the Default
            // cycle count only when the requested cycle equals the site's configured cycle. For
            // example, if the site is configured for Fortnightly, a Fortnightly import includes
            // Default-cycle employees and a Weekly import leaves them out.
            foreach (PayrollEmployee payrollEmployee in container.Employees.Where(o =>  o.Employee.PayrollReporting == PayrollReporting.Normal && (o.Employee.PayrollCycle == payrollCycle || (isDefaultCycle && o.Employee.PayrollCycle == PayrollCycle.Default))))
            {
                string timeCardNumber = m_payrollInterface.EmployeeCodeManager.EmployeeCode(payrollEmployee.Employee.Id);
                // Reuses a card already in the collection. Importing again into the same
                // collection therefore adds to existing cards rather than making new ones.
                TimeCard timeCard = timeCards.FirstOrDefault(o => o.TimeCardNumber == timeCardNumber);

                if (timeCard == null)
                {
                    timeCard = new TimeCard();
                    timeCard.EmployeeName = string.Format(CultureInfo.InvariantCulture, "{0} {1}", payrollEmployee.Employee.FirstName, payrollEmployee.Employee.LastName);
                    timeCard.TimeCardNumber = timeCardNumber;
                    timeCards.Add(timeCard);
                }

                timeCard.AddAllowance(RetrieveAllowances(payrollEmployee.Employee.Id, container.WeekendingDate, container.GroupId));

                IEnumerable<CalendarPublic> groupHolidays = container.PublicHolidays(payrollEmployee.Employee.CalendarId);

                List<DateTime> calendarDates = new List<DateTime>();

                // Skips dates already on the card, so a reused card does not get the same holiday
                // from this import twice.
                foreach (CalendarPublic publicHoliday in groupHolidays)
                {
                    if (!timeCard.PublicHolidays.Contains(publicHoliday.CalendarDate)) calendarDates.Add(publicHoliday.CalendarDate);
                }

                timeCard.AddPublicHoliday(calendarDates);

                // Salaried employees get shifts made from their rostered normal hours instead of
                // from recorded worked time.
                if (payrollEmployee.Employee.WorkType.Id == (int)WorkTypeCode.Salary)
                {
                    // If the employee's working hours pattern is not in the lookup, no shifts are
                    // made for them, but the leave loop below still runs.
                    if (workingHoursLookup.ContainsKey(payrollEmployee.Employee.WorkingHours.Id))
                    {
                        Collection<WorkingHoursDetail> workingHours2 = workingHoursLookup[payrollEmployee.Employee.WorkingHours.Id];

                        // Maps the standard week onto this employee's own multi-week pattern, so
                        // that the right cycle week's hours are used.
                        int rosterCycleId = DateUtilities.StandardWeekToRosterCycle(payrollEmployee.Employee.WorkingHours.WeekCycleCount, standardWeekNumber);
                        string department = m_payrollInterface.DepartmentCodeManager.DepartmentCode(payrollEmployee.Employee.DefaultArea.Id).Code;

                        // Walks the seven days from six days before the week ending date up to and
                        // including the week ending date.
                        for (DateTime startDate = container.WeekendingDate.AddDays(-6); startDate <= container.WeekendingDate; startDate = startDate.AddDays(1))
                        {
                            WorkingHoursDetail workingHours = workingHours2.FirstOrDefault(o => o.DayOfWeek == startDate.DayOfWeek && o.RosterCycleId == rosterCycleId && o.Category.Id == WorkingHoursCategory.Normal.Id);

                            if (workingHours != null && workingHours.NormalHours > 0)
                            {
                                // Leave recorded in minutes is taken off the rostered hours. For
                                // example, 7.6 normal hours less 120 leave minutes (2 hours)
                                // leaves a 5.6-hour shift. If leave covers the whole day, no shift
                                // is made.
                                decimal leaveTime = payrollEmployee.LeaveMinutesInDay(startDate) / 60m;

                                decimal hours = workingHours.NormalHours - leaveTime;

                                if (hours > 0)
                                {                                    
                                    ShiftHour shiftHour = new ShiftHour();
                                    shiftHour.Department = department;
                                    // Shifts start at a nominal 9:00 and run for the remaining
                                    // hours, so 5.6 hours ends at 14:36.
                                    shiftHour.StartTime = new DateTime(startDate.Year, startDate.Month, startDate.Day, 9, 0, 0, 0);
                                    shiftHour.EndTime = shiftHour.StartTime.AddHours((double)hours);

                                    if (includePayRate)
                                    {
                                        shiftHour.IsPayRateCodeExported = true;

                                        // The pay rate comes from the employee's default
                                        // classification, not from any per-day detail.
                                        WageClassification classification = m_classifications.FirstOrDefault(o => o.Id == payrollEmployee.Employee.DefaultClassification.WageClassification.Id);

                                        if (classification != null)
                                        {
                                            shiftHour.PayRateCode = m_payrollInterface.ItemCodeManager.RetrieveCode(payrollEmployee.Employee.DefaultClassification.EmployeeType.WageRate, classification, new Penalty(), new DayType(0, string.Empty), 0);
                                        }
                                        else
                                        {
                                            log.WarnFormat("Unable to locate classification {0} for salary employee {1}", payrollEmployee.Employee.DefaultClassification.WageClassification.Id, payrollEmployee.Employee.Id);
                                            // A missing classification is logged and exported with
                                            // the code "ERR" instead of stopping the import.
                                            shiftHour.PayRateCode = "ERR";
                                        }
                                    }

                                    // Each salary day becomes its own Shift holding a single
                                    // ShiftHour.
                                    Shift shift = new Shift();
                                    shift.AddShiftHour(shiftHour);
                                    timeCard.AddShift(shift);

                                    timeCard.TotalHours += (decimal)(shiftHour.EndTime - shiftHour.StartTime).TotalHours;
                                }
                            }
                        }
                    }
                    foreach (PayrollDate payrollDate in payrollEmployee.PayrollDates)
                    {
                        if (includeLeave)
                        {
                            // Payroll Dates contains a payroll detail record for every area employee worked in regardless of whether paid leave was allocated to it.
                            // We use the LeaveDayType to see if it is a paid leave calendar day and only then do we loop through the payroll detail records that
                            // are paid leave records or unavailable records and add those to the time card.
                            if (payrollDate.LeaveDayType != null && payrollDate.LeaveDayType.IsLeavePaid)
                            {
                                // Includes both leave and unavailable-pay details. ToList takes a
                                // snapshot of them before they are added to the card.
                                foreach (PayrollDetail payrollDetail in payrollDate.Summary.Where(o => o.IsLeave || o.IsUnavailablePay).ToList())
                                {
                                    Leave leave = new Leave();
                                    leave.FromDate = payrollDetail.StartTime;
                                    leave.ToDate = payrollDetail.EndTime;
                                    leave.Hours = payrollDetail.TotalHours;
                                    // This placeholder leave type stays when the employee has no
                                    // default classification.
                                    leave.LeaveType = "?????";

                                    var classification = payrollDate.PayrollEmployee.Employee.DefaultClassification;
                                    // The leave code uses the day's leave day type as its day
                                    // type. Worked shifts use day type 0 instead.
                                    if (classification != null)
                                        leave.LeaveType = m_payrollInterface.ItemCodeManager.RetrieveCode(payrollDate.PayrollEmployee.Employee.DefaultClassification.EmployeeType.WageRate, classification.WageClassification, new Penalty(), payrollDate.LeaveDayType, 0);

                                    timeCard.AddLeave(leave);

                                    // Leave hours count toward the card's total along with the
                                    // synthetic shift hours.
                                    timeCard.TotalHours += leave.Hours;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-salaried employees are exported from the worked time actually recorded
                    // on each payroll date.
                    foreach (PayrollDate payrollDate in payrollEmployee.PayrollDates)
                    {
                        // Roster days off are recorded by date. Part days also record award hours
                        // equal to that date's standard working hours.
                        if (payrollDate.StandardDayType.Id == WorkingHoursCategory.RDO.Id) timeCard.AddRosterDayOff(payrollDate.CalendarDate);

                        if (payrollDate.StandardDayType.Id == WorkingHoursCategory.PartDay.Id)
                        {
                            AwardHours hours = new AwardHours();
                            hours.Date = payrollDate.CalendarDate;
                            hours.Hours = payrollDate.StandardWorkingHours;

                            timeCard.AddAwardHours(hours);
                        }

                        // Breaks the day's worked time into roster shift segments, each giving a
                        // start, an end and an area.
                        Collection<RosterShift> shifts = payrollDate.WorktimeBreakdown(0, true, true, true);

                        // One Shift per payroll date collects every segment worked on that date.
                        Shift shift = new Shift();

                        foreach (RosterShift rosterShift in shifts)
                        {                            
                            ShiftHour shiftHour = new ShiftHour();
                                
                            shiftHour.StartTime = rosterShift.Start;
                            shiftHour.EndTime = rosterShift.End;

                            // The payroll detail is looked up in the segment's area at the
                            // segment's end time. If none is found, the ShiftHour gets no
                            // department and no pay rate code.
                            PayrollDetail detail = payrollDate.RetrievePayrollDetailAtTime(rosterShift.AreaId, rosterShift.End);

                            if (detail != null)
                            {
                                shiftHour.Department = m_payrollInterface.DepartmentCodeManager.DepartmentCode(detail.Area.Id).Code;

                                if (includePayRate)
                                {
                                    shiftHour.IsPayRateCodeExported = true;

                                    // Unlike salary shifts, the classification here comes from the
                                    // matched payroll detail, so each segment can carry a
                                    // different pay rate.
                                    WageClassification classification = m_classifications.FirstOrDefault(o => o.Id == detail.WageClassificationId);

                                    if (classification != null)
                                    {
                                        shiftHour.PayRateCode = m_payrollInterface.ItemCodeManager.RetrieveCode(new WageRate(detail.EmployeeTypeWageRateId), classification, new Penalty(), new DayType(0, string.Empty), 0);
                                    }
                                    else
                                    {
                                        log.WarnFormat("Unable to locate classification {0} for employee {1}", detail.WageClassificationId, payrollEmployee.Employee.Id);
                                        shiftHour.PayRateCode = "ERR";
                                    }                                    
                                }
                            }

                            // Segments whose start is DateTime.MinValue are dropped: they are
                            // neither added to the shift nor counted in TotalHours.
                            if (shiftHour.StartTime != DateTime.MinValue)
                            {
                                shift.AddShiftHour(shiftHour);
                                timeCard.TotalHours += (decimal)(shiftHour.EndTime - shiftHour.StartTime).TotalHours;
                            }
                        }

                        // Dates with no usable segments add no empty Shift to the card.
                        if (shift.Hours.Any())
                        {
                            timeCard.AddShift(shift);
                        }

                        if (includeLeave)
                        {
                            // Unlike the salary branch, leave records are added here without
                            // checking whether the day's leave type is paid.
                            foreach (PayrollDetail payrollDetail in payrollDate.LeaveRecords)
                            {
                                Leave leave = new Leave();
                                leave.FromDate = payrollDetail.StartTime;
                                leave.ToDate = payrollDetail.EndTime;
                                leave.Hours = payrollDetail.TotalHours;
                                leave.LeaveType = "?????";
                                var classification = payrollDate.PayrollEmployee.Employee.DefaultClassification;
                                if (classification != null)
                                    leave.LeaveType = m_payrollInterface.ItemCodeManager.RetrieveCode(payrollDate.PayrollEmployee.Employee.DefaultClassification.EmployeeType.WageRate, classification.WageClassification, new Penalty(), payrollDate.LeaveDayType, 0);

                                timeCard.AddLeave(leave);
                                // TotalHours includes leave hours as well as worked segment hours.
                                timeCard.TotalHours += leave.Hours;
                            }
                        }
                    }
                }
            }
        }
    }
}
