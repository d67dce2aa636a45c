using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Calculates the penalties or overtime for a normal employee's shift
    /// </summary>
    public class OvertimeCalculator : IShiftPenaltyCalculator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OvertimeCalculator"/> class.
        /// </summary>
        public OvertimeCalculator()
        {
           PreviousShiftState = new ShiftState();
        }

        /// <summary>
        /// Gets or sets the state of the previous shift.
        /// </summary>
        /// <value>The state of the previous shift.</value>
        public ShiftState PreviousShiftState { get; set; }

        #region IShiftPenaltyCalculator Members

        /// <summary>
        /// Gets a value indicating whether the i shift penalty calculator is applied
        /// to each day if it spans multiple days.  For example a shift from 10PM to 6AM next day
        /// will have Overtime calculated for 10PM to Midnight and then midnight to 6AM - other
        /// penalties will not.  This can also be used to accurately record leave taken on adjacent days.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is split each day; otherwise, <c>false</c>.
        /// </value>
        public bool IsSplitEachDay
        {
            get { return true; }
        }

        public IEnumerable<Guid> OverwrittenStandardWagesPenalties { get { return null; } }

        /// <summary>
        /// Calculates the penalties applicable to the detail and given penalty
        /// </summary>
        /// <param name="payrollDate">the payroll date the detail is from</param>
        /// <param name="penalty">the application penalty for the employee</param>
        public IEnumerable<PayrollActivity> Calculate(PayrollDate payrollDate, Penalty penalty)
        {
            return new List<PayrollActivity>();
        }

        /// <summary>
        /// Processes the spread rules.
        /// Loads hours into overtime processing logic and returns TRUE.
        /// </summary>
        /// <param name="payrollDetail">The payroll detail.</param>
        /// <param name="penalty">The penalty record.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// Returns a value indicating if spread overtime processing has taken place.  If processing has
        /// not taken place the shift is calcualted as per a standard overtime calculation.
        /// </returns>
        private bool ProcessSpread(PayrollDetail payrollDetail, OvertimePenalty penalty, ProcessingState state)
        {
            if (penalty.Spread != 0)
            {
                DateTime spreadEndTime = payrollDetail.PayrollDate.SpreadEndtime(penalty.Spread);

                if (spreadEndTime != DateTime.MaxValue && 
                    payrollDetail.StartTime < spreadEndTime &&
                    payrollDetail.EndTime > spreadEndTime && 
                    (spreadEndTime < state.OvertimeStart || state.OvertimeStart == DateTime.MinValue))
                {
                    DateTime spreadNormalHoursStart =  DateTime.MinValue;
                    DateTime spreadNormalHoursEnd = DateTime.MinValue;

                    if (state.OvertimeStart != DateTime.MinValue)
                    {
                        spreadNormalHoursEnd = state.OvertimeStart;
                        spreadNormalHoursStart = spreadEndTime;
                    } 
                    else
                    {
                        spreadNormalHoursStart = payrollDetail.StartTime;
                        spreadNormalHoursEnd = spreadEndTime;
                    }

                    state.EmployeeStdHours = (decimal)(spreadNormalHoursEnd - spreadNormalHoursStart).TotalHours;

                    if (payrollDetail.PayrollDate.StandardWorkingHours != new Decimal(-1) && state.EmployeeStdHours > payrollDetail.PayrollDate.StandardWorkingHours) 
                    {
                        state.EmployeeStdHours = payrollDetail.PayrollDate.StandardWorkingHours;
                    }

                    state.PaidEndHours = state.EmployeeStdHours;
                    state.WorkStart = spreadNormalHoursStart;

                    Decimal breakHours = PenaltyUtilities.BreakHoursTaken(
                        new RosterTimeSpan(spreadNormalHoursStart, spreadNormalHoursEnd), payrollDetail.Break1, payrollDetail.Break2, payrollDetail.Break3);

                    state.PaidEndHours = state.PaidEndHours - breakHours;
                    state.PaidStartHours = 0;
                    state.AccruedHours = 0;

                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Processes the normal working hours.
        /// </summary>
        /// <param name="rule">The current penalty being processed.</param>
        /// <param name="state">The values that need to be recorded during overtime processing.</param>
        /// <param name="penalty">The penalty.</param>
        private void ProcessNormalWorkingHours(PayrollDetail payrollDetail, PenaltyRule rule, ProcessingState state, OvertimePenalty penalty)
        {
            //This is to ensure that the base wework hours is filled in
            state.PaidEndHours = 8;

            if (payrollDetail.PayrollDate.PayrollEmployee != null)
            {
                if (penalty.MinimimumBreakTimeBetweenShifts != 0)
                {
                    DateTime previousDayOrdinaryHoursClockOff = payrollDetail.PayrollDate.PayrollEmployee.PreviousDayOrdinaryHoursClockOff(payrollDetail.RosterDetailDate);
                    if (previousDayOrdinaryHoursClockOff != DateTime.MinValue)
                    {
                        TimeSpan val = (payrollDetail.StartTime - previousDayOrdinaryHoursClockOff);
                        double btw = val.TotalHours;

                        if (btw > 0.0 && btw < penalty.MinimimumBreakTimeBetweenShifts)
                        {
                            state.EmployeeStdHours = 0;
                            state.PaidEndHours = 0;
                            return;
                        }
                    }
                }

                if (payrollDetail.PayrollDate.PayrollEmployee.PreviousRosterOrdinaryHoursClockOff != DateTime.MinValue)
                {
                    if (penalty.MinimimumBreakTimeBetweenShiftsNewRoster != 0 )
                    {
                        TimeSpan val = (payrollDetail.StartTime - payrollDetail.PayrollDate.PayrollEmployee.PreviousRosterOrdinaryHoursClockOff);
                        double btw = val.TotalHours;

                        if (btw > 0.0 && btw < penalty.MinimimumBreakTimeBetweenShiftsNewRoster)
                        {
                            state.EmployeeStdHours = 0;
                            state.PaidEndHours = 0;
                            return;
                        }
                    }
                }
            }

            if (rule.Duration == 0)
            {
                Employee employee = payrollDetail.PayrollDate.PayrollEmployee.Employee;

                if (employee.Id != Guid.Empty)
                {
                    state.EmployeeStdHours = payrollDetail.PayrollDate.StandardWorkingHours;

                    if (penalty.Spread != 0)
                    {
                        DateTime spreadEndTime = payrollDetail.PayrollDate.SpreadEndtime(penalty.Spread);

                        decimal hoursWorkedOnFirstDay = HoursWorkedInRange(payrollDetail.PayrollDate, payrollDetail.PayrollDate.CalendarDate, spreadEndTime); 
                        
                        if(hoursWorkedOnFirstDay < payrollDetail.PayrollDate.StandardWorkingHours)
                        {                       
                            decimal remainingStdHours = (decimal)(spreadEndTime - payrollDetail.StartTime).TotalHours;
                            
                            state.EmployeeStdHours = Math.Min(state.EmployeeStdHours - state.HoursWorkedSoFar, remainingStdHours); 

                            DateTime spreadNormalHoursStart = DateTime.MinValue;
                            DateTime spreadNormalHoursEnd = DateTime.MinValue;

                            if (state.OvertimeStart != DateTime.MinValue)
                            {
                                spreadNormalHoursEnd = state.OvertimeStart;
                                spreadNormalHoursStart = spreadEndTime;
                            }
                            else
                            {
                                spreadNormalHoursStart = payrollDetail.StartTime;
                                spreadNormalHoursEnd = spreadEndTime;
                            }

                            DateTime normalHoursEndTime = spreadNormalHoursStart.AddHours((double)state.EmployeeStdHours);

                            Decimal breakHoursTaken = PenaltyUtilities.BreakHoursTaken(
                                new RosterTimeSpan(spreadNormalHoursStart, normalHoursEndTime), 
                                    payrollDetail.Break1, 
                                    payrollDetail.Break2, 
                                    payrollDetail.Break3);

                            state.EmployeeStdHours = state.EmployeeStdHours - breakHoursTaken;

                            state.PaidEndHours = state.EmployeeStdHours;

                            
                            if (payrollDetail.StartTime > spreadEndTime)
                            {
                                state.PaidStartHours = new Decimal(0);
                            }
                            else
                            {
                                state.PaidStartHours += (state.PaidEndHours - state.PaidStartHours);
                                state.PaidStartHours -= state.EmployeeStdHours; 
                            }

                            return;
                        }
                    }


                    state.WeeklyOvertimeStartHours =
                        PenaltyUtilities.TryDecimalHoursIncBreak(payrollDetail.StartTime,
                                                    payrollDetail.PayrollDate.PayrollEmployee.WeeklyOvertimeStart, 0);

                    if (state.EmployeeStdHours == 24)
                    {
                        state.EmployeeStdHours = -1;
                        state.PaidEndHours = state.TotalHours + state.HoursWorkedSoFar;
                    }
                    else
                    {
                        state.PaidEndHours = state.EmployeeStdHours;
                    }

                    if (state.PaidEndHours > state.WeeklyOvertimeStartHours &&
                        state.WeeklyOvertimeStartHours > 0)
                    {
                        state.PaidEndHours = state.WeeklyOvertimeStartHours;
                        state.PaidStartHours = 0;
                    }
                }
            }
            else
            {
                state.PaidEndHours = (decimal)rule.Duration;
            }
        }
        /// <summary>
        /// Sets the processing values for a Then step in the overtime processing state machine.
        /// </summary>
        /// <param name="state">The processing state.</param>
        private void ProcessThenWorkingHours(ProcessingState state)
        {
            if (state.PaidEndHours == 0)
            {
                state.PaidStartHours = 0;
            }
            else
            {
                state.PaidStartHours = state.PaidEndHours - state.HoursWorkedSoFar;
            }

            state.PaidEndHours = state.TotalHours;
        }

        /// <summary>
        /// Sets the processing values for a Next step in the overtime processing state machine.
        /// </summary>
        /// <param name="rule">The penalty rule currently being processed.</param>
        /// <param name="state">The state machine values we are using during our processing.</param>
        private void ProcessNextWorkingHours(PenaltyRule rule, ProcessingState state)
        {
            if (rule.Duration == 0)
                throw new ArgumentException("Hours must be specified for NEXT processing");

            if (state.PaidEndHours == 0)
            {
                state.PaidStartHours = state.HoursWorkedSoFar;
            }
            else
            {
                state.PaidStartHours = state.PaidEndHours;
            }

            if (state.IsSpreadStartedBeforeShift)
            {
                if (state.HoursWorkedSoFar != 0)
                {
                    state.PaidEndHours = state.PaidEndHours + state.PaidStartHours + (decimal)(rule.Duration);
                }
                else 
                {
                    state.PaidEndHours = state.PaidEndHours + (decimal)(rule.Duration);
                }
            }
            else
            {
                state.PaidEndHours = state.PaidEndHours + (decimal)(rule.Duration);
            }
        }

        /// <summary>
        /// Performs payroll processing for the calculated state machine values for an overtime penalty.
        /// </summary>
        /// <param name="payrollDetail">The payroll detail record.</param>
        /// <param name="state">The overtime processing state values.</param>
        /// <param name="rule">The current penalty rule being processed.</param>
        /// <param name="penalty">The current overtime penalty being processed.</param>
        /// <returns>A processed set of penalty payroll activities.</returns>
        private Collection<PayrollActivity> ProcessPayroll(PayrollDetail payrollDetail,
                                                                  ProcessingState state, PenaltyRule rule, OvertimePenalty penalty)
        {
            Collection<PayrollActivity> lst = new Collection<PayrollActivity>();

            if (state.WorkHours > 0)
            {
                DateTime tmpDate = state.OvertimeStart.AddHours((double) state.PaidEndHours);

                Decimal breakHoursAdditionTaken = PenaltyUtilities.BreakHoursTaken(new RosterTimeSpan(state.OvertimeStart, tmpDate), payrollDetail.Break1, payrollDetail.Break2, payrollDetail.Break3);

                if (tmpDate != payrollDetail.Break1.Start && DateUtilities.Between(tmpDate, payrollDetail.Break1.Start, payrollDetail.Break1.End))
                {
                    breakHoursAdditionTaken += (decimal)(payrollDetail.Break1.End - tmpDate).TotalHours;
                }

                if (tmpDate != payrollDetail.Break2.End && DateUtilities.Between(tmpDate, payrollDetail.Break2.Start, payrollDetail.Break2.End))
                {
                    breakHoursAdditionTaken += (decimal)(payrollDetail.Break2.End - tmpDate).TotalHours;
                }

                if (tmpDate != payrollDetail.Break3.End && DateUtilities.Between(tmpDate, payrollDetail.Break3.Start, payrollDetail.Break3.End))
                {
                    breakHoursAdditionTaken += (decimal)(payrollDetail.Break3.End - tmpDate).TotalHours;
                }

                tmpDate = tmpDate.AddHours((double)breakHoursAdditionTaken);

                state.OvertimeEnd =
                    state.OvertimeStart.AddMinutes((double) (state.WorkHours*60) +
                                                   BreakMinutesTaken(state.OvertimeStart, (double) state.WorkHours,
                                                                     payrollDetail.Break1, payrollDetail.Break2,
                                                                     payrollDetail.Break3, state.PaidEndHours));

                if (state.CurrentState == PenaltyRangeCounter.Range1)
                {
                    state.OvertimeEnd = DateUtilities.Minimum(state.OvertimeEnd, tmpDate);
                }

                if (DateUtilities.Between(state.OvertimeEnd, payrollDetail.Break1.Start, payrollDetail.Break1.End))
                {
                    state.OvertimeEnd = state.OvertimeEnd.AddMinutes((double)payrollDetail.Break1Minutes);
                }
                if (DateUtilities.Between(state.OvertimeEnd, payrollDetail.Break2.Start, payrollDetail.Break2.End))
                {
                    state.OvertimeEnd = state.OvertimeEnd.AddMinutes((double)payrollDetail.Break2Minutes);
                }
                if (DateUtilities.Between(state.OvertimeEnd, payrollDetail.Break3.Start, payrollDetail.Break3.End))
                {
                    state.OvertimeEnd = state.OvertimeEnd.AddMinutes((double)payrollDetail.Break3Minutes);
                }

                state.OvertimeEnd = DateUtilities.Minimum(state.OvertimeEnd, payrollDetail.EndTime);


                if (state.PenaltyType != PenaltyPaymentType.StandardWages || rule.IsOvertime)
                {
                    PayrollActivity pa = new PayrollActivity();
                    pa.Area.Id = payrollDetail.Area.Id;
                    pa.Area.Description = payrollDetail.Area.Description;
                    pa.Area.Abbreviation = payrollDetail.Area.Abbreviation;
                    pa.RosterId = payrollDetail.RosterId;
                    pa.RosterDetailId= payrollDetail.RosterDetailId;
                    pa.Employee.Id = payrollDetail.PayrollDate.PayrollEmployee.Employee.Id;
                    pa.WageClassification = payrollDetail.WageClassificationId;
                    pa.EmployeeTypeWageRateId = payrollDetail.EmployeeTypeWageRateId;


                    if (state.ProcessingInstruction == PenaltyRuleProcessingInstruction.WorkingNormalHours)
                        pa.PayItemType.Id = PayItemType.Normal;
                    else
                        pa.PayItemType.Id = PayItemType.Overtime;

                    if (state.ExtraIndicator)
                    {
                        pa.PenaltyId = penalty.Id;
                    }
                    else
                    {
                        pa.WageClassification = payrollDetail.WageClassificationId;
                    }

                    pa.ApplicableFrom = state.OvertimeStart;
                    pa.ApplicableTo = state.OvertimeEnd;
                    pa.PayItemUnits = PenaltyUtilities.CalculateHoursWorkedExcludingBreaks(state.OvertimeStart, state.OvertimeEnd,
                        payrollDetail.Break1, payrollDetail.Break2, payrollDetail.Break3);

                    if (rule.IsLoadingFixedAmount)
                        pa.PayItemRate = state.HourlyRate + (decimal)rule.Loading;
                    else
                        pa.PayItemRate = state.HourlyRate * (decimal)(rule.Loading / 100);

                    pa.ProcessRecord = 1;
                    pa.ExtraIndicator = state.ExtraIndicator;
                    pa.BaseHourlyRate = state.HourlyRate;
                    pa.ProcessRecord = 1;
                    pa.Classification = PenaltyClassification.Overtime;
                    pa.Description = penalty.Description;
                    pa.PayItemSubTargetId = state.PayItemSubTargetId;

                    if (payrollDetail != null)
                    {
                        if (payrollDetail.Break1 != null)
                        {
                            pa.Break1 = payrollDetail.Break1.Clone() as RosterTimeSpan;
                        }

                        if (payrollDetail.Break2 != null)
                        {
                            pa.Break2 = payrollDetail.Break2.Clone() as RosterTimeSpan;
                        }

                        if (payrollDetail.Break3 != null)
                        {
                            pa.Break3 = payrollDetail.Break3.Clone() as RosterTimeSpan;
                        }
                    }

                    lst.Add(pa);

                    if (state.ProcessingInstruction != PenaltyRuleProcessingInstruction.WorkingNormalHours)
                    {
                        state.NextSubTargetId = state.PayItemSubTargetId;
                    }
                    else
                    {
                        state.NextSubTargetId = 0;
                    }

                    if (rule.ProcessingInstruction == PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified 
                        && pa.PayItemUnits >= (decimal)rule.Duration
                        && state.PayItemSubTargetId != 3)
                    {
                            state.NextSubTargetId += 1;
                    } 
                    else if (rule.ProcessingInstruction == PenaltyRuleProcessingInstruction.WorkingNormalHours 
                        && pa.PayItemUnits >= state.EmployeeStdHours
                        && state.EmployeeStdHours != -1)
                    {
                            state.NextSubTargetId += 1;
                    }
                }

                PreviousShiftState.NormalHours += state.WorkHours;

                state.AccruedHours += state.WorkHours + (state.StartShiftBreakMinutes / (decimal) 60);
            }
            else
            {
                state.HoursWorkedSoFar = state.PaidEndHours;
                state.OvertimeEnd = state.OvertimeStart;
            }

            return lst;
        }

        /// <summary>
        /// Processes a single set of overtime counters.
        /// </summary>
        /// <param name="rule">The penalty rule being processed.</param>
        /// <param name="state">The counter values being used during processing.</param>
        /// <returns>The next overtime range to be processed.</returns>
        private PenaltyRangeCounter ProcessState(PenaltyRule rule, ProcessingState state)
        {
            state.WorkHours = state.PaidEndHours - state.PaidStartHours;

            if ((state.WorkHours + state.AccruedHours) > state.TotalHours)
            {
                state.WorkHours = state.TotalHours - state.AccruedHours + (state.StartShiftBreakMinutes / (decimal) 60);
                state.CurrentState = PenaltyRangeCounter.Range3;
            }

            state.PenaltyType = PenaltyPaymentType.StandardWages;

            if (rule.ProcessingInstruction != PenaltyRuleProcessingInstruction.WorkingNormalHours || rule.IsOvertime)
            {
                state.PenaltyType = PenaltyPaymentType.OvertimeWages;
                state.OvertimeHours = state.WorkHours;
                state.ExtraIndicator = rule.IsOvertime;
            }

            state.OvertimeStart = state.WorkStart;

            return state.CurrentState + 1;
        }

        /// <summary>
        /// Hours the worked up until.
        /// </summary>
        /// <param name="payrollDate">The payroll date.</param>
        /// <param name="untilTime">The until time.</param>
        /// <returns></returns>
        private static decimal HoursWorkedUpUntil(PayrollDate payrollDate, DateTime untilTime)
        {
            decimal periodHoursWorked = 0;

            IEnumerable<PayrollDetail> details = payrollDate.Summary.Where(o => o.IsRostered && o.StartTime.Date == untilTime.Date && o.StartTime < untilTime).ToList();
            foreach (var d in details)
            {
                periodHoursWorked += PenaltyUtilities.HoursSubtractingBreaktime(d.StartTime, d.EndTime, (int)d.Break1Minutes + (int)d.Break2Minutes + (int)d.Break3Minutes);
            }
            return periodHoursWorked;
        }

        /// <summary>
        /// Hours the worked in range.
        /// </summary>
        /// <param name="payrollDate">The payroll date.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns></returns>
        private static decimal HoursWorkedInRange(PayrollDate payrollDate, DateTime startDate, DateTime endDate)
        {
            decimal periodHoursWorked = 0;

            IEnumerable<PayrollDetail> details = payrollDate.Summary.Where(o => o.IsRostered && o.StartTime.Date == startDate.Date && o.StartTime < endDate).ToList();
            foreach (var d in details)
            {

                if (d.StartTime < endDate)
                {
                    DateTime workingEndDate = d.EndTime;
                    if (d.EndTime > endDate)
                    {
                        workingEndDate = endDate;
                    }
                    int break1Minutes = CalculateBreakTime(d.StartTime, workingEndDate, d.Break1.Start, d.Break1.End);
                    int break2Minutes = CalculateBreakTime(d.StartTime, workingEndDate, d.Break2.Start, d.Break2.End);
                    int break3Minutes = CalculateBreakTime(d.StartTime, workingEndDate, d.Break3.Start, d.Break3.End);
                    periodHoursWorked += PenaltyUtilities.HoursSubtractingBreaktime(d.StartTime, workingEndDate, 
                        break1Minutes + break2Minutes + break3Minutes);
                }
            }
            return periodHoursWorked;
        }

        /// <summary>
        /// Calculates the break time because a break can not be subtracted as a whole if it overextends
        /// the limits also this is to handle multiple days.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="breakStart">The break start.</param>
        /// <param name="breakEnd">The break end.</param>
        /// <returns></returns>
        private static int CalculateBreakTime(DateTime startDate, DateTime endDate, DateTime breakStart, DateTime breakEnd)
        {
            int totalBreak = 0;

            if (breakStart <= endDate && breakStart >= startDate)
            {
                TimeSpan breakTimeSpan = breakEnd - breakStart;
                totalBreak = (int)breakTimeSpan.TotalMinutes;
            }

            return totalBreak;
        }

        /// <summary>
        /// Calculates the break time by using the passed in work times and paid hours.
        ///
        /// We need to track paid time and work time seperately as the worked time will
        /// be different depending on the break taken, and to overcome the issue of the
        /// break in the second shift not being taken into account it will continue to loop
        /// until the all breaks have been taken into account.
        /// </summary>
        /// <param name="workStart">The work start time.</param>
        /// <param name="hoursWorked">The hours worked.</param>
        /// <param name="breakTime">The break time.</param>
        /// <returns>The number of minutes if a break was taken otherwise 0</returns>
        private static int CalculateBreakTime(DateTime workStart, double hoursWorked, RosterTimeSpan breakTime)
        {
            if (breakTime == null || !breakTime.IsValid || breakTime.IsPaid)
            {
                return 0;
            }

            int breakMinutes = 0;
            DateTime endWorkTime = workStart.AddHours(hoursWorked); // break start

            if (breakTime.Start != endWorkTime)
            {
                breakMinutes = CalculateBreakTime(workStart, endWorkTime, breakTime.Start, breakTime.End);

                if (breakMinutes > 0)
                {
                    endWorkTime = workStart.AddHours(hoursWorked + breakMinutes);
                    breakMinutes = CalculateBreakTime(workStart, endWorkTime, breakTime.Start, breakTime.End);
                }
            }

            return breakMinutes;
        }

        /// <summary>
        /// Works out the break minutes taken for the given time span and paid 
        /// and work hours.
        /// </summary>
        /// <param name="workStart">The work start.</param>
        /// <param name="hoursWorked">The hours worked.</param>
        /// <param name="break1">The break1.</param>
        /// <param name="break2">The break2.</param>
        /// <param name="break3">The break3.</param>
        /// <param name="paidEndHours">The paid end hours.</param>
        /// <returns>The minutes break were taken for</returns>
        private static int BreakMinutesTaken(DateTime workStart, double hoursWorked, RosterTimeSpan break1, RosterTimeSpan break2, RosterTimeSpan break3, decimal paidEndHours)
        {
            double hoursToWorkTo = Math.Round(hoursWorked, 2, MidpointRounding.AwayFromZero);
            int break1Minutes = CalculateBreakTime(workStart, hoursToWorkTo, break1);
            break1Minutes += CalculateBreakTime(workStart, hoursWorked + (double)((decimal)break1Minutes / (decimal)60), break2);
            break1Minutes += CalculateBreakTime(workStart, hoursWorked + (double)((decimal)break1Minutes / (decimal)60), break3);

            return break1Minutes;
        }

        /// <summary>
        /// The break minutes taken off paid hours worked before the shift actually starts.
        /// </summary>
        /// <param name="payrollDetail">The payroll detail record.</param>
        /// <returns>the total break minutes.</returns>
        private static Decimal CalculateStartingBreakMinutes(PayrollDetail payrollDetail)
        {
            RosterTimeSpan breakOneAdjusted = payrollDetail.Break1;
            if (payrollDetail.Break1.Start != DateTime.MinValue && payrollDetail.Break1.Start < payrollDetail.StartTime)
            {
                breakOneAdjusted = new RosterTimeSpan(payrollDetail.StartTime, payrollDetail.Break1.End);
            }

            RosterTimeSpan breakTwoAdjusted = payrollDetail.Break2;
            if (payrollDetail.Break2.Start != DateTime.MinValue && payrollDetail.Break2.Start < payrollDetail.StartTime)
            {
                breakTwoAdjusted = new RosterTimeSpan(payrollDetail.StartTime, payrollDetail.Break2.End);
            }

            RosterTimeSpan breakThreeAdjusted = payrollDetail.Break3;
            if (payrollDetail.Break3.Start != DateTime.MinValue && payrollDetail.Break3.Start < payrollDetail.StartTime)
            {
                breakThreeAdjusted = new RosterTimeSpan(payrollDetail.StartTime, payrollDetail.Break3.End);
            }

            if (!breakOneAdjusted.IsPaid && breakOneAdjusted.Start == payrollDetail.StartTime)
            {
                return (Decimal)breakOneAdjusted.Duration.TotalMinutes;
            }

            if (!breakTwoAdjusted.IsPaid && breakTwoAdjusted.Start == payrollDetail.StartTime)
            {
                return (Decimal)breakTwoAdjusted.Duration.TotalMinutes;
            }

            if (!breakThreeAdjusted.IsPaid && breakThreeAdjusted.Start == payrollDetail.StartTime)
            {
                return (Decimal)breakThreeAdjusted.Duration.TotalMinutes;
            }

            return 0;
        }

        /// <summary>
        /// Calculates the overime based on the overtime penalty and invokes the payroll insert.
        /// This method actually performs a state machine by repeatedly enumerating over a range
        /// until there is no more penalty calculations.
        /// </summary>
        /// <param name="payrollDetail">The payroll detail.</param>
        /// <param name="penalty">The penalty.</param>
        /// <param name="previousShiftState">Indicates the number of hours worked and sub target (to determine which range).</param>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        private Collection<PayrollActivity> CalculateOvertime(
            PayrollDetail payrollDetail, OvertimePenalty penalty, ShiftState previousShiftState, ref ProcessingState state)
        {
            Collection<PayrollActivity> lst = new Collection<PayrollActivity>();

            if (payrollDetail.IsApproved && penalty.IsValidForDay(payrollDetail.StartTime.DayOfWeek))
            {
                int breaksTaken = BreakMinutesTaken(payrollDetail.StartTime, 
                    (payrollDetail.EndTime - payrollDetail.StartTime).TotalHours, 
                    payrollDetail.Break1,
                    payrollDetail.Break2, 
                    payrollDetail.Break3, 0);
                state.HourlyRate = payrollDetail.BaseHourlyRate;
                state.TotalHours = PenaltyUtilities.HoursSubtractingBreaktime(payrollDetail.StartTime, payrollDetail.EndTime, breaksTaken);

                if (previousShiftState.SubTarget == 0)
                {
                    state.HoursWorkedSoFar = previousShiftState.NormalHours;
                }
                else
                {
                    state.HoursWorkedSoFar = previousShiftState.NormalHours - payrollDetail.PayrollDate.StandardWorkingHours;

                    if (state.HoursWorkedSoFar <= 0)
                    {
                        state.HoursWorkedSoFar = HoursWorkedUpUntil(payrollDetail.PayrollDate, payrollDetail.StartTime) + previousShiftState.ShiftHours;
                    }
                }

                state.PaidStartHours = state.HoursWorkedSoFar;
                state.WorkStart = payrollDetail.StartTime;
                state.StartShiftBreakMinutes = CalculateStartingBreakMinutes(payrollDetail);

                PenaltyRangeCounter processState = PenaltyRangeCounter.Range1;
                PenaltyRule rule = null;

                if (payrollDetail.StartTime > payrollDetail.PayrollDate.PayrollEmployee.WeeklyOvertimeStart)
                {
                    processState = PenaltyRangeCounter.Range2;
                }
                else if (penalty.Spread != 0 && payrollDetail.StartTime >= payrollDetail.PayrollDate.SpreadEndtime(penalty.Spread))
                {
                    if (payrollDetail.PayrollDate.StandardDayType.Id == WorkingHoursCategory.Normal.Id)
                    {
                        processState = PenaltyRangeCounter.Range2;
                        state.IsSpreadStartedBeforeShift = true;
                    }
                }



                if (previousShiftState.ShiftHours != 0 && previousShiftState.SubTarget != 0)
                {
                    if (previousShiftState.SubTarget == 1)
                    {
                        processState = PenaltyRangeCounter.Range1;
                    }
                    else if (previousShiftState.SubTarget == 2)
                    {
                        processState = PenaltyRangeCounter.Range2;
                    }
                    else if (previousShiftState.SubTarget == 3)
                    {
                        processState = PenaltyRangeCounter.Range3;
                    }
                }

                while (processState != PenaltyRangeCounter.Finished)
                {
                    switch (processState)
                    {
                        case PenaltyRangeCounter.Range1:
                            rule = penalty.FirstRange;
                            state.PayItemSubTargetId = 1;
                            state.CurrentState = PenaltyRangeCounter.Range1;
                            state.ProcessingInstruction = rule.ProcessingInstruction;
                            break;
                        case PenaltyRangeCounter.Range2:
                            rule = penalty.SecondRange;
                            state.PayItemSubTargetId = 2;
                            state.CurrentState = PenaltyRangeCounter.Range2;
                            state.ProcessingInstruction = rule.ProcessingInstruction;
                            break;
                        case PenaltyRangeCounter.Range3:
                            rule = penalty.ThirdRange;
                            state.PayItemSubTargetId = 3;
                            state.CurrentState = PenaltyRangeCounter.Range3;
                            state.ProcessingInstruction = rule.ProcessingInstruction;
                            break;

                    }

                    switch (rule.ProcessingInstruction)
                    {
                        case PenaltyRuleProcessingInstruction.WorkingNormalHours:
                            ProcessNormalWorkingHours(payrollDetail, rule, state, penalty);
                            processState = ProcessState(rule, state);

                            CollectionUtilities.AddRange(lst, ProcessPayroll(payrollDetail, state, rule, penalty));
                            break;
                        case PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified:
                            ProcessNextWorkingHours(rule, state);
                            processState = ProcessState(rule, state);

                            CollectionUtilities.AddRange(lst, ProcessPayroll(payrollDetail, state, rule, penalty));
                            break;
                        case PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified:
                            ProcessThenWorkingHours(state);
                            processState = ProcessState(rule, state);

                            CollectionUtilities.AddRange(lst, ProcessPayroll(payrollDetail, state, rule, penalty));
                            break;
                        case PenaltyRuleProcessingInstruction.None:
                            processState = PenaltyRangeCounter.Finished;
                            break;
                    }

                    state.WorkStart = state.OvertimeEnd;
                }
            }

            return lst;
        }
        #endregion

        #region IShiftPenaltyCalculator Members


        public IEnumerable<PenaltyClassification> RetrieveOveridingClassifications()
        {
            return new List<PenaltyClassification>(); 
        }

        /// <summary>
        /// Returns a list of of applicable penalties for a single day based on the parameters provided
        /// One day will only ever return 1 overtime penalty.
        /// </summary>
        /// <param name="publicCalendar">The public calendar.</param>
        /// <param name="timespan">The timespan.</param>
        /// <param name="standardDayType"></param>
        /// <param name="classification"></param>
        /// <returns></returns>
        public IEnumerable<Penalty> RetrievePenalties(CalendarPublic publicCalendar, RosterTimeSpan timespan, WorkingHoursCategory standardDayType, EmployeeTypeClassification classification)
        {
            int penaltyCode;
            
            switch (publicCalendar.DayTypeCode)
            {
                case PublicDayType.NormalDay:
                    penaltyCode = 1000;
                    break;
                case PublicDayType.GeneralPublicHoliday:
                    penaltyCode = 1001;
                    break;
                case PublicDayType.LimitedPublicHoliday:
                    penaltyCode = 1002;
                    break;
                default:
                    penaltyCode = 0;
                    break;
            }

            // necessary if a record belonging to the day prior to the PublicCalendar date 
            //      extends beyond the PublicCalendar StartTime. The record should not be 
            //      considered as a publicholiday. Hence changed the penaltyCode to Normal 
            if (publicCalendar.StartTime != 0
                && timespan.Start.DayOfYear == publicCalendar.CalendarDate.DayOfYear
                && DateUtilities.DecodeTime(timespan.Start) < publicCalendar.StartTime)
                    penaltyCode = 1000;

            if (standardDayType.Id == WorkingHoursCategory.RDO.Id)
                penaltyCode = 1003;

            IOrderedEnumerable<Penalty> penalties = classification.EmployeeType.Penalties.
                    Where((Penalty p) => p.PenaltyType.Classification == PenaltyClassification.Overtime && 
                        p.Field1 == penaltyCode && 
                        p.IsValidForDay(timespan.Start.DayOfWeek)).
                    OrderByDescending(p => p.Field1);

            List<Penalty> returnPenalties = new List<Penalty>();
            Penalty rtoPenalty = penalties.FirstOrDefault();
            if (rtoPenalty != null)
            {
                returnPenalties.Add(rtoPenalty);
            }

            return returnPenalties; 
        }

        #endregion

        #region IShiftPenaltyCalculator Members

        /// <summary>
        /// Calculates the penalties applicable to the detail and given penalty
        /// </summary>
        /// <param name="detail">the payroll detail receiving the penalty</param>
        /// <param name="penalty">the application penalty for the employee</param>
        /// <returns>a list of penalties calculated for the employee</returns>
        public IEnumerable<PayrollActivity> Calculate(PayrollDetail detail, Penalty penalty)
        {
            // Set up helper for parameter wage calc
            ProcessingState state = new ProcessingState();

            // Calculate overtime
            Collection<PayrollActivity> payActivity = CalculateOvertime(detail, new OvertimePenalty(penalty), PreviousShiftState, ref state);
            PreviousShiftState.SubTarget = state.NextSubTargetId;

            return payActivity;
        }

        #endregion
    }
}
