using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using RENDALOR.Common;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class LeaveCalculator
    {
        public IEnumerable<PayrollActivity> Calculate(PayrollContainer container)
        {
            var results = new List<PayrollActivity>();

            //Leave records only applied if something has changed with the roster
            foreach (var employee in container.Employees.Where(o => o.HasChanged).ToList())
            {
                foreach (var pdate in employee.PayrollDates)
                {
                    //Is public holiday ??, then check if the employee has worked and create a leave accrual
                    foreach (var leave in pdate.PublicHolidayRecords)
                    {
                        if (!leave.IsLeave)
                        {
                            #region No leave on the public holiday, then check for RDO values on public holiday

                            var pa = new PayrollActivity();
                            pa.Employee.Id = employee.Employee.Id;
                            pa.Employee.FirstName = employee.Employee.FirstName;
                            pa.Employee.LastName = employee.Employee.LastName;

                            pa.ApplicableFrom = leave.StartTime;
                            pa.ApplicableTo = leave.EndTime;
                            pa.Area.Id = leave.Area.Id;
                            pa.Area.Description = leave.Area.Description;
                            pa.Area.Abbreviation = leave.Area.Abbreviation;
                            pa.RosterId = leave.RosterId;
                            pa.WageClassification = leave.WageClassificationId;
                            pa.EmployeeTypeWageRateId = leave.EmployeeTypeWageRateId;
                            pa.RosterDetailId = Guid.Empty;
                            pa.PayItemRate = 0; //There is no rate incurred here since this is leave on public holidays
                            pa.PayItemUnits = 0; //There is no payroll hours that effect the employee
                            pa.PayItemTargetId = 0; //There are no targets for this leave, since nothing is paid
                            pa.PayItemType.Id = 7; //Should be hidden from the WDS
                            pa.Description = "RDO On Public Holiday";
                            pa.ActualIndicator = container.CostType == CostType.Actual;
                            pa.Break1 = leave.Break1.Clone();
                            pa.Break2 = leave.Break2.Clone();
                            pa.Break3 = leave.Break3.Clone();

                            //Generate an Leave record
                            leave.AddPayroll(pa);
                            results.Add(pa);
                            container.AddPayrollNote(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:RDO on Public Holiday on {1:dd/MM/yyyy}. Allocate a day off to the employee within 30 days or grant employee a days pay in Payroll.",
                                employee.Employee, pa.ApplicableFrom));

                            #endregion
                        }
                        else
                        {
                            #region Leave on the public holiday, then check for PUBLIC HOLIDAY values

                            var pa = new PayrollActivity();
                            pa.Employee.Id = employee.Employee.Id;
                            pa.Employee.FirstName = employee.Employee.FirstName;
                            pa.Employee.LastName = employee.Employee.LastName;

                            pa.ApplicableFrom = leave.StartTime;
                            pa.ApplicableTo = leave.StartTime; //This is the public holiday time
                            pa.Area.Id = leave.Area.Id;
                            pa.Area.Description = leave.Area.Description;
                            pa.Area.Abbreviation = leave.Area.Abbreviation;
                            pa.RosterId = leave.RosterId;
                            pa.RosterDetailId = Guid.Empty;
                            pa.WageClassification = leave.WageClassificationId;
                            pa.EmployeeTypeWageRateId = leave.EmployeeTypeWageRateId;
                            pa.PayItemRate = leave.LeaveHourlyRate; //The rate will be picked up from the pay summary of not hours receieved
                            pa.PayItemUnits = leave.TotalHours;
                            pa.PayItemTargetId = 13;
                            pa.PayItemType.Id = 5;
                            pa.ProcessRecord = 0; //Leave has no effect since this would otherwise be 75% of a day when the employee receives nothing for the day worked
                            pa.Description = "Leave On Public Holiday";
                            pa.ActualIndicator = container.CostType == CostType.Actual;
                            pa.Break1 = leave.Break1.Clone();
                            pa.Break2 = leave.Break2.Clone();
                            pa.Break3 = leave.Break3.Clone();

                            //Generate an Leave record
                            leave.AddPayroll(pa);
                            results.Add(pa);
                            if (employee.Employee.WorkType.Id == (int)WorkTypeCode.PartTime)
                                container.AddPayrollNote(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Part Time Employee {0}: allocated {1:0.00} hours for the Public Holiday, if this is not sufficient, please make applicable adjustment in Payroll",
                                    employee.Employee, leave.TotalHours));

                            #endregion
                        }
                    }

                    //Then calcualte any applicable leave records for the employee day
                    foreach (var leave in pdate.LeaveRecords.Where(o => !o.IsUnavailablePay && !o.IsPublicHoliday).ToList())
                    {
                        var pa = new PayrollActivity();
                        pa.Description = pdate.LeaveDayType.Description;
                        pa.Employee.Id = employee.Employee.Id;
                        pa.Employee.FirstName = employee.Employee.FirstName;
                        pa.Employee.LastName = employee.Employee.LastName;
                        pa.ApplicableFrom = leave.StartTime;
                        if ((leave.EndTime - leave.StartTime).TotalHours == (double)pdate.StandardLeaveHours)
                            pa.ApplicableTo = pa.ApplicableFrom;
                        else
                            pa.ApplicableTo = leave.EndTime;
                        pa.Area.Id = leave.Area.Id;
                        pa.Area.Description = leave.Area.Description;
                        pa.Area.Abbreviation = leave.Area.Abbreviation;
                        pa.RosterId = leave.RosterId;
                        pa.RosterDetailId = Guid.Empty;
                        pa.PayItemRate = leave.LeaveHourlyRate;
                        pa.PayItemUnits = leave.TotalHours;
                        pa.PayItemTargetId = pdate.LeaveDayType.Id;
                        pa.PayItemType.Id = 5;
                        pa.ProcessRecord = 1;
                        pa.WageClassification = leave.WageClassificationId;
                        pa.EmployeeTypeWageRateId = leave.EmployeeTypeWageRateId;
                        pa.ActualIndicator = container.CostType == CostType.Actual;
                        pa.Break1 = leave.Break1.Clone();
                        pa.Break2 = leave.Break2.Clone();
                        pa.Break3 = leave.Break3.Clone();

                        //Generate an Leave record
                        leave.AddPayroll(pa);
                        results.Add(pa);
                    }
                }
            }

            //Group the results by employee, then by area, then produce a combinded hours paid amount
            var paResults = results.Where((pa)
                => pa.PayItemSubTargetId != 0
                && pa.ApplicableFrom > container.WeekendingDate.AddDays(1) //Leave ahead end of payroll week
                ).GroupBy((pa) => pa.Employee.ToString())
                .Select(g => new {
                   Employee = g.Key, 
                   Hours = g.Sum(o => o.PayItemUnits)
               });
            foreach (var item in paResults)
            {
                container.AddPayrollNote(string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0} has been PAID {1:f} hours Leave in Advance this period!. Recurring Allowances/Deductions must be added manually",
                    item.Employee, item.Hours));
            }

            //Should not calculate rates, for fear that the rates will change between processing and leave being taken. Can;t update after the fact.
            return results;
        }
    }
}
