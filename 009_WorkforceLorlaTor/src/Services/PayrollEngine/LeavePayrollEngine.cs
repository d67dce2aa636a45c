using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using RENDALOR.Security;
using System.Data;
using RENDALOR.Database;
using RENDALOR.Database.Core;
using RENDALOR.Common;
using Workforce.LorlaTor.Core;
using Tpl = System.Threading.Tasks;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class LeavePayrollEngine
    {
        public LeavePayrollEngine()
        { 
        }

        public IEnumerable<LeaveBalanceActivity> ProcessLeave(PayrollContainer container)
        {
            var results = new List<LeaveBalanceActivity>();

            //Get all the employees available for processing on the payroll container
            foreach (var employee in container.Employees.Where(o => o.Employee != null))
            {
                //Get all the entitlements for the employee
                var entitlements = employee.Entitlements;

                //Calculate the leave balance used for this entitlement which is to be deducted
                var amounts = new Dictionary<int, decimal>();
                foreach (var date in employee.PayrollDates.Where(o => o.LeaveDayType != null))
                {
                    //Calculate the leave hours for the employee
                    var leaveHours = 0.0M;
                    foreach (var record in date.Summary.Where(pd => pd.IsLeave && !pd.IsUnavailablePay))
                    {
                        var hours = (decimal)(record.EndTime - record.StartTime).TotalHours;
                        if (hours == 0.0M)
                        {
                            leaveHours += date.StandardLeaveHours;
                            continue;
                        }
                        leaveHours += hours;
                    }

                    //Check if any leave of this day type has been taken
                    if (leaveHours != 0.0M)
                    {
                        if (!amounts.ContainsKey(date.LeaveDayType.Id))
                            amounts.Add(date.LeaveDayType.Id, leaveHours);
                        else
                            amounts[date.LeaveDayType.Id] += leaveHours;
                    }
                }

                //Loop through the entitlements available for this employee
                foreach (var entitlement in entitlements)
                {
                    //If there has been any leave taken on this anual leave rule, then add a record
                    foreach (var leaveType in entitlement.Entitlement.LeaveHours)
                    {
                        if (amounts.ContainsKey(leaveType.Id))
                        {
                            var la = new LeaveBalanceActivity() {
                                Amount = -amounts[leaveType.Id],
                                DayTypeId = leaveType.Id,
                                GroupId = container.GroupId,
                                EmployeeId = employee.Employee.Id,
                                WeekendingDate = container.WeekendingDate,
                            };
                            results.Add(la);
                        }
                    }

                    //Based upon the type of entitlement, calculate the entitlement balance amount
                    if (entitlement.Entitlement.RuleType == LeaveEntitlementRuleType.HoursPerYear)
                    {
                        //Work out the hours worked by the employee to work out the amount of leave accrued
                        var amount = LeaveBalanceCalculator.CalculateLeave(container.StartDate,
                            container.WeekendingDate,
                            entitlement.Entitlement.RuleAmount);
                        var la = new LeaveBalanceActivity() {
                            Amount = amount,
                            DayTypeId = entitlement.Entitlement.DayType.Id,
                            GroupId = container.GroupId,
                            WeekendingDate = container.WeekendingDate,
                            EmployeeId = employee.Employee.Id
                        };
                        results.Add(la);
                    }
                    else if (entitlement.Entitlement.RuleType == LeaveEntitlementRuleType.PercentOfHoursWorked)
                    {
                        //Get the applicable hours that are on this rule type that can contribute to this leave entitlement balance
                        var applicableHours = entitlement.Entitlement.ApplicableHours;

                        //Loop through the payroll dates for this employee, and find the hours that may be applicable
                        var hours = 0.0M;
                        foreach (var date in employee.PayrollDates)
                        {
                            #region Applicable Hour Date Types

                            if (date.LeaveDayType != null && applicableHours.Any(o => o.Id == date.LeaveDayType.Id))
                            {
                                //This is a leave day, use the leave minutes for the day
                                //We will only get here if this is an applicable leave day accrued when the employee takes leave
                                hours += date.LeaveMinutesForDay() / 60.0M;
                                continue;
                            }

                            #endregion

                            #region Applicable Ordinary Hours

                            if (entitlement.Entitlement.IsOrdinaryHours)
                            {
                                foreach (var summary in date.Summary)
                                {
                                    var pd = summary;
                                    foreach (var pa in pd.Payroll.Where(o => o.Classification == PenaltyClassification.None))
                                    {
                                        hours += pa.PayItemUnits;
                                    }
                                }
                            }

                            #endregion

                            #region Applicable Overtime Hours

                            if (entitlement.Entitlement.IsOvertimeHours)
                            {
                                foreach (var summary in date.Summary)
                                {
                                    var pd = summary;
                                    foreach (var pa in pd.Payroll.Where(o => o.Classification == PenaltyClassification.Overtime))
                                    {
                                        hours += pa.PayItemUnits;
                                    }
                                }
                            }

                            #endregion
                        }

                        //Calculate the leave based upon the hours worked
                        if (hours != 0.0M)
                        {
                            var la = new LeaveBalanceActivity() {
                                Amount = hours * (entitlement.Entitlement.RuleAmount / 100.0M),
                                DayTypeId = entitlement.Entitlement.DayType.Id,
                                GroupId = container.GroupId,
                                WeekendingDate = container.WeekendingDate,
                                EmployeeId = employee.Employee.Id
                            };
                            results.Add(la);
                        }
                    }
                    else if (entitlement.Entitlement.RuleType == LeaveEntitlementRuleType.HoursWorkedAboveThreshold)
                    {
                        //Calculate the minutes for the employee for the week
                        var minutes = employee.PaidMinutesInWeek();
                        var hours = minutes / 60.0M; //Convert from minutes to hours

                        //Subtract the hours based upon the minimum hours required before accrual starts
                        var totalHours = hours - entitlement.Entitlement.RuleMinimumLimit;

                        //Set a zero boundary if required to set a 0 accrual if the minimum has not ben reached
                        if (totalHours >= 0.0M)
                        {
                            var la = new LeaveBalanceActivity() {
                                Amount = totalHours * entitlement.Entitlement.RuleAmount,
                                DayTypeId = entitlement.Entitlement.DayType.Id,
                                GroupId = container.GroupId,
                                WeekendingDate = container.WeekendingDate,
                                EmployeeId = employee.Employee.Id
                            };
                            results.Add(la);
                        }
                    }
                    else if (entitlement.Entitlement.RuleType == LeaveEntitlementRuleType.HoursWorkedOnPublicHolidays)
                    {
                        //Calculate the minutes for the employee for the week
                        var hours = 0.0M;
                        foreach (var date in employee.PayrollDates.Where((o) => o.IsPublicHoliday()))
                        {
                            hours += date.RosteredForDay() / 60.0M; //Convert from minutes to hours
                        }

                        //Calculate the amount to be accrued, with a maximum limit
                        if (hours != 0.0M)
                        {
                            var amount = hours * entitlement.Entitlement.RuleAmount;
                            if (amount > entitlement.Entitlement.RuleMaximumLimit && entitlement.Entitlement.RuleMaximumLimit > 0.0M)
                            {
                                amount = entitlement.Entitlement.RuleMaximumLimit;
                            }
                            var la = new LeaveBalanceActivity() {
                                Amount = amount,
                                DayTypeId = entitlement.Entitlement.DayType.Id,
                                GroupId = container.GroupId,
                                WeekendingDate = container.WeekendingDate,
                                EmployeeId = employee.Employee.Id
                            };
                            results.Add(la);
                        }
                    }
                }
            }
            return results;
        }
    }
}
