using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.PayrollEngine;
using Xunit;

namespace Core.Tests
{
    public class PenaltyTests
    {
        private static readonly DateTime Wednesday = new DateTime(2024, 7, 3);

        private static Penalty NewPenalty(PenaltyClassification classification, string description)
        {
            return new Penalty(Guid.NewGuid(), description) { PenaltyType = new PenaltyType { Classification = classification } };
        }

        private static PayrollDetail Shift(PayrollDate date, int start, int end)
        {
            var detail = new PayrollDetail { IsRostered = true, IsApproved = true, RosterDetailId = Guid.NewGuid() };
            detail.Actual.Clock = new RosterTimeSpan(start, end, date.CalendarDate);
            date.AddSummary(detail);
            return detail;
        }

        [Fact]
        public void OvertimeRulesAreKeptInThePenaltysFields()
        {
            // As the penalty editor does: each change goes through a new adaptor on the same penalty.
            var penalty = NewPenalty(PenaltyClassification.Overtime, "Weekday overtime");
            new OvertimePenalty(penalty).PenaltyDayType = PenaltyDayType.NormalDay;
            new OvertimePenalty(penalty).FirstRange = new PenaltyRule(100, PenaltyRuleProcessingInstruction.WorkingNormalHours, 7.6);
            new OvertimePenalty(penalty).SecondRange = new PenaltyRule(150, PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified, 2);
            new OvertimePenalty(penalty).ThirdRange = new PenaltyRule(200, PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified, 0);
            new OvertimePenalty(penalty).Spread = 12;
            new OvertimePenalty(penalty).MinimimumBreakTimeBetweenShifts = 10;
            new OvertimePenalty(penalty).MinimimumBreakTimeBetweenShiftsNewRoster = 8;

            var read = new OvertimePenalty(penalty);
            Assert.Equal(PenaltyDayType.NormalDay, read.PenaltyDayType);
            Assert.Equal((double)PenaltyDayType.NormalDay, penalty.Field1);
            Assert.Equal(PenaltyRuleProcessingInstruction.WorkingNormalHours, read.FirstRange.ProcessingInstruction);
            Assert.Equal(7.6, read.FirstRange.Duration);
            Assert.Equal(PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified, read.SecondRange.ProcessingInstruction);
            Assert.Equal(2, read.SecondRange.Duration);
            Assert.Equal(150, read.SecondRange.Loading);
            Assert.Equal(PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified, read.ThirdRange.ProcessingInstruction);
            Assert.Equal(200, read.ThirdRange.Loading);
            Assert.Equal(12, read.Spread);
            Assert.Equal(10, read.MinimimumBreakTimeBetweenShifts);
            Assert.Equal(8, read.MinimimumBreakTimeBetweenShiftsNewRoster);
            Assert.False(read.FirstRange.IsOvertime);
            Assert.True(read.SecondRange.IsOvertime);
            Assert.Equal("Next", InstructionText(read.SecondRange.ProcessingInstruction));

            new OvertimePenalty(penalty).IsRatePaidAsFixedAmount = true;
            read = new OvertimePenalty(penalty);
            Assert.True(read.IsRatePaidAsFixedAmount);
            Assert.True(read.FirstRange.IsLoadingFixedAmount);
            Assert.True(read.FirstRange.IsOvertime);
            Assert.Equal(150, read.SecondRange.Loading);
        }

        private static string InstructionText(PenaltyRuleProcessingInstruction instruction)
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(instruction).ConvertToString(instruction);
        }

        [Fact]
        public void OvertimeCalculatorPicksThePenaltyOfTheKindOfDay()
        {
            var normal = NewPenalty(PenaltyClassification.Overtime, "Normal day");
            new OvertimePenalty(normal).PenaltyDayType = PenaltyDayType.NormalDay;
            normal.SetIsValidEveryWeekDay();
            var holiday = NewPenalty(PenaltyClassification.Overtime, "Public holiday");
            new OvertimePenalty(holiday).PenaltyDayType = PenaltyDayType.PublicHoliday;
            holiday.SetIsValidEveryDay();
            var allowance = NewPenalty(PenaltyClassification.GeneralAllowance, "Meal");
            allowance.SetIsValidEveryDay();
            var classification = new EmployeeTypeClassification();
            classification.EmployeeType.Penalties.Add(allowance);
            classification.EmployeeType.Penalties.Add(normal);
            classification.EmployeeType.Penalties.Add(holiday);
            var calculator = new OvertimeNextCalculator();
            var shift = new RosterTimeSpan(900, 1700, Wednesday);

            Assert.Same(normal, calculator.RetrievePenalties(new CalendarPublic(Wednesday, PublicDayType.NormalDay), shift, WorkingHoursCategory.Normal, classification).Single());
            Assert.Same(holiday, calculator.RetrievePenalties(new CalendarPublic(Wednesday, PublicDayType.GeneralPublicHoliday), shift, WorkingHoursCategory.Normal, classification).Single());
            var saturday = new RosterTimeSpan(900, 1700, Wednesday.AddDays(3));
            Assert.Empty(calculator.RetrievePenalties(new CalendarPublic(saturday.Start, PublicDayType.NormalDay), saturday, WorkingHoursCategory.Normal, classification));
        }

        [Fact]
        public void DailyAllowanceIsPaidOnceOnTheDaysLastShift()
        {
            var meal = NewPenalty(PenaltyClassification.GeneralAllowance, "Meal allowance");
            var mealEditor = new GeneralAllowancePenalty(meal);
            mealEditor.PenaltyAllowanceType = PenaltyAllowanceType.LoadingPerDay;
            mealEditor.PenaltyAllowanceRate = 12.5;
            mealEditor.IsAutomaticallyCalculated = true;
            var byHand = NewPenalty(PenaltyClassification.GeneralAllowance, "Tools");
            new GeneralAllowancePenalty(byHand).PenaltyAllowanceType = PenaltyAllowanceType.LoadingPerDay;
            var classification = new EmployeeTypeClassification();
            classification.EmployeeType.Penalties.Add(byHand);
            classification.EmployeeType.Penalties.Add(meal);
            var calculator = new GeneralAllowancePenaltyCalculator(0);

            var picked = calculator.RetrievePenalties(new CalendarPublic(Wednesday, PublicDayType.NormalDay), new RosterTimeSpan(900, 1700, Wednesday), WorkingHoursCategory.Normal, classification);
            Assert.Same(meal, picked.Single());
            Assert.True(new GeneralAllowancePenalty(meal).IsAutomaticallyCalculated);
            Assert.False(new GeneralAllowancePenalty(byHand).IsAutomaticallyCalculated);

            var container = new PayrollContainer();
            var date = container.AddPayrollEmployee(Guid.NewGuid()).AddPayrollDate(Wednesday);
            var morning = Shift(date, 700, 1100);
            var evening = Shift(date, 1700, 2100);

            var activity = calculator.Calculate(date, meal).Single();
            Assert.Equal(12.5m, activity.PayItemRate);
            Assert.Equal(1m, activity.PayItemUnits);
            Assert.Equal(meal.Id, activity.PenaltyId);
            Assert.Equal(evening.RosterDetailId, activity.RosterDetailId);
            Assert.Same(activity, evening.Payroll.Single());
            Assert.Empty(morning.Payroll);
        }

        [Fact]
        public void BrokenWorkdayIsPaidByTheGapBetweenShifts()
        {
            var penalty = NewPenalty(PenaltyClassification.BrokenWorkday, "Broken shift");
            var editor = new BrokenWorkdayPenalty(penalty);
            editor.CalculationMethod = BrokeWorkdayMethod.TimeBetweenPeriodOfWork;
            editor.FirstBrokenRange = new PenaltyBrokenWorkDay(1, 2.99, 10);
            editor.SecondBrokenRange = new PenaltyBrokenWorkDay(3, 5, 15);
            editor.ThirdBrokenRange = new PenaltyBrokenWorkDay(5.01, 12, 20);
            editor.IsPaidAsPercentageOfBaseSalary = true;

            var read = new BrokenWorkdayPenalty(penalty);
            Assert.Equal(BrokeWorkdayMethod.TimeBetweenPeriodOfWork, read.CalculationMethod);
            Assert.Equal(5.01, read.ThirdBrokenRange.HoursFrom);
            Assert.Equal(15, read.SecondBrokenRange.AllowancePerDay);
            Assert.True(read.IsPaidAsPercentageOfBaseSalary);

            // The percentage is of the base rate of the employee's default classification, not of
            // the loaded rate of a derived wage rate.
            var container = new PayrollContainer();
            var employee = container.AddPayrollEmployee(Guid.NewGuid());
            var classification = new EmployeeTypeClassification(Guid.NewGuid(), Guid.NewGuid(), true);
            classification.WageClassification.Rate = 30m;
            classification.EmployeeType.WageRate.BaseWageRate = new WageRate();
            classification.EmployeeType.WageRate.DerivedBaseLevelLoading = 25m;
            employee.Employee.EmployeeTypeClassification.Add(new EmployeeTypeClassification(Guid.NewGuid(), Guid.NewGuid(), false));
            employee.Employee.EmployeeTypeClassification.Add(classification);
            var date = employee.AddPayrollDate(Wednesday);
            Shift(date, 700, 1100);
            var evening = Shift(date, 1500, 1900);

            var activity = new BrokenWorkDownPenaltyCalculator(0).Calculate(date, penalty).Single();
            Assert.Equal(4.5m, activity.PayItemRate);
            Assert.Equal((int)PayrollActivity.SubTargetValue.PenaltyBreakingDaySecond, activity.PayItemSubTargetId);
            Assert.Same(activity, evening.Payroll.Single());
        }

        [Fact]
        public void AdaptorsWriteThroughToThePenaltyAndShareItsDays()
        {
            var penalty = NewPenalty(PenaltyClassification.HoursPerWeek, "Over 38 hours");
            var editor = new HoursPerWeekPenalty(penalty);
            editor.Range1 = new HoursPerWeekRange(38, 45, 150);
            editor.Range2 = new HoursPerWeekRange(45, 60, 200);
            penalty.SetIsValidEveryWeekDay();

            var read = new HoursPerWeekPenalty(penalty);
            Assert.Equal(38, read.Range1.HoursFrom);
            Assert.Equal(45, read.Range1.HoursTo);
            Assert.Equal(150, read.Range1.Loading);
            Assert.Equal(45, read.Range2.HoursFrom);
            Assert.Equal(200, read.Range2.Loading);
            Assert.True(read.IsValidForDay(DayOfWeek.Friday));
            Assert.False(read.IsValidForDay(DayOfWeek.Sunday));
            Assert.Equal(5, read.DaysToApply.Count);

            read.Description = "Over 38";
            read.IsDeduction = true;
            Assert.Equal("Over 38", penalty.Description);
            Assert.True(penalty.IsDeduction);
        }
    }
}
