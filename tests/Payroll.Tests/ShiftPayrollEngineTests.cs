using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.PayrollEngine;
using Xunit;

namespace Payroll.Tests
{
    /// <summary>
    /// A week's pay worked out by ShiftPayrollEngine.Calculate. The employee type pays overtime on
    /// ordinary days (normal hours at 100%, the next 2 hours at 150%, then 200%) and on public
    /// holidays (250%), a missed break penalty (50% of the base rate for each hour worked past 5
    /// hours without a break), a broken workday allowance by the gap between periods of work ($10 for
    /// 1-3 hours, $15 for 3-5, $20 for 5-10) and a meal allowance of $12 for each day worked. The
    /// expected values are worked out by hand from the calculators' rules.
    /// </summary>
    public class ShiftPayrollEngineTests
    {
        private static readonly DateTime Mon = PayrollWeek.Monday, Tue = Mon.AddDays(1), Wed = Mon.AddDays(2),
            Thu = Mon.AddDays(3), Fri = Mon.AddDays(4), Sat = Mon.AddDays(5);

        private readonly PayrollWeek m_week = new PayrollWeek();
        private readonly Penalty m_overtime, m_publicHoliday, m_missedBreak, m_brokenWorkday, m_meal;
        private readonly PayrollDetail m_overnight;

        public ShiftPayrollEngineTests()
        {
            OvertimePenalty overtime = new OvertimePenalty(m_overtime = m_week.Penalty(PenaltyClassification.Overtime, "Overtime"));
            overtime.PenaltyDayType = PenaltyDayType.NormalDay;
            overtime.FirstRange = new PenaltyRule(100, PenaltyRuleProcessingInstruction.WorkingNormalHours, 0);
            overtime.SecondRange = new PenaltyRule(150, PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified, 2);
            overtime.ThirdRange = new PenaltyRule(200, PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified, 0);

            OvertimePenalty holiday = new OvertimePenalty(m_publicHoliday = m_week.Penalty(PenaltyClassification.Overtime, "Public holiday"));
            holiday.PenaltyDayType = PenaltyDayType.PublicHoliday;
            holiday.FirstRange = new PenaltyRule(250, PenaltyRuleProcessingInstruction.WorkingNormalHours, 0);
            holiday.SecondRange = new PenaltyRule(250, PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified, 0);
            holiday.ThirdRange = new PenaltyRule(250, PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified, 0);

            BreakTimePenalty missedBreak = new BreakTimePenalty(m_missedBreak = m_week.Penalty(PenaltyClassification.BreakTimes, "Missed break"));
            missedBreak.AllowanceAppliesAfterHours = 5;
            missedBreak.BasedOnValue = 50;
            missedBreak.BasedOnMethod = BreakTimeBasedOnMethod.PercentOfBaseHourlyRateOrPartTherof;
            missedBreak.ForMethod = BreakTimeForMethod.TimeUntilBreakStartsOrEndOfShift;

            BrokenWorkdayPenalty broken = new BrokenWorkdayPenalty(m_brokenWorkday = m_week.Penalty(PenaltyClassification.BrokenWorkday, "Broken shift"));
            broken.FirstBrokenRange = new PenaltyBrokenWorkDay(1, 3, 10);
            broken.SecondBrokenRange = new PenaltyBrokenWorkDay(3, 5, 15);
            broken.ThirdBrokenRange = new PenaltyBrokenWorkDay(5, 10, 20);
            broken.CalculationMethod = BrokeWorkdayMethod.TimeBetweenPeriodOfWork;

            GeneralAllowancePenalty meal = new GeneralAllowancePenalty(m_meal = m_week.Penalty(PenaltyClassification.GeneralAllowance, "Meal allowance"));
            meal.PenaltyAllowanceType = PenaltyAllowanceType.LoadingPerDay;
            meal.PenaltyAllowanceRate = 12;
            meal.IsAutomaticallyCalculated = true;

            m_week.PublicHoliday(Mon, "King's Birthday");
            m_week.Shift(Mon, "10:00", "16:00", "12:00", "12:30");
            m_week.Shift(Tue, "09:00", "17:00", "12:00", "12:30");
            m_week.Shift(Wed, "08:00", "19:00", "12:00", "12:30");
            m_week.Shift(Thu, "07:00", "11:00");
            m_week.Shift(Thu, "15:00", "19:00");
            m_week.Shift(Fri, "09:00", "16:00");
            m_overnight = m_week.Shift(Sat, "22:00", "06:00", "02:00", "02:30");
        }

        [Fact]
        public void OrdinaryDayPaysNormalWagesLessTheUnpaidBreak()
        {
            m_week.Calculate();

            // 8 hours less the 30 minute break; one meal allowance.
            Assert.Equal(new[] { "Normal Wages 0 7.5 x 20.00", "Meal allowance 4 1 x 12.00" }, m_week.Pay(Tue));
        }

        [Fact]
        public void PublicHolidayIsPaidAtThePublicHolidayRate()
        {
            m_week.Calculate();

            // 5.5 hours at 250% of $20; the overtime amount keeps the broken workday allowance off.
            Assert.Equal(new[] { "Public holiday 0 5.5 x 50.00", "Meal allowance 4 1 x 12.00" }, m_week.Pay(Mon));
            PayrollActivity holiday = m_week.Day(Mon).Summary.Single().Payroll[0];
            Assert.Equal(m_publicHoliday.Id, holiday.PenaltyId);
            Assert.Equal(PenaltyClassification.Overtime, holiday.Classification);
            Assert.Equal(1, holiday.PayItemSubTargetId);
        }

        [Fact]
        public void OvertimePastTheDailyLimitIsPaidInItsRanges()
        {
            m_week.Calculate();

            // 08:00-19:00 less the break is 10.5 hours: 8 normal hours to 16:30, then 2 hours at
            // 150% to 18:30 and the last half hour at 200%.
            Assert.Equal(new[]
            {
                "Normal Wages 0 8 x 20.00",
                "Overtime 1 2 x 30.00",
                "Overtime 1 0.5 x 40.00",
                "Meal allowance 4 1 x 12.00"
            }, m_week.Pay(Wed));

            List<PayrollActivity> overtime = m_week.Day(Wed).Summary.Single().Payroll.Where(o => o.PenaltyId == m_overtime.Id).ToList();
            Assert.Equal(new[] { Wed.AddHours(16.5), Wed.AddHours(18.5) }, overtime.Select(o => o.ApplicableFrom));
            Assert.Equal(new[] { 2, 3 }, overtime.Select(o => o.PayItemSubTargetId));
        }

        [Fact]
        public void BrokenShiftPaysTheAllowanceOfTheGapsRange()
        {
            m_week.Calculate();

            // Two 4 hour periods of work 4 hours apart: the second range's $15, on the second shift.
            Assert.Equal(new[]
            {
                "Normal Wages 0 4 x 20.00",
                "Normal Wages 0 4 x 20.00",
                "Broken shift 3 1 x 15.00",
                "Meal allowance 4 1 x 12.00"
            }, m_week.Pay(Thu));

            PayrollActivity broken = m_week.Day(Thu).Summary[1].Payroll.Single(o => o.PenaltyId == m_brokenWorkday.Id);
            Assert.Equal((int)PayrollActivity.SubTargetValue.PenaltyBreakingDaySecond, broken.PayItemSubTargetId);
            Assert.Equal(m_week.Bar.Id, broken.Area.Id);
        }

        [Fact]
        public void MissedBreakPaysTheBreakPenaltyAndWarns()
        {
            m_week.Calculate();

            // 7 hours without a break: 2 hours past the 5 at 50% of $20.
            Assert.Equal(new[]
            {
                "Normal Wages 0 7 x 20.00",
                "Missed break 1 2 x 10.00",
                "Meal allowance 4 1 x 12.00"
            }, m_week.Pay(Fri));

            PayrollDetail shift = m_week.Day(Fri).Summary.Single();
            PayrollActivity missedBreak = shift.Payroll.Single(o => o.PenaltyId == m_missedBreak.Id);
            Assert.Equal(Fri.AddHours(14), missedBreak.ApplicableFrom);
            Assert.Equal(Fri.AddHours(16), missedBreak.ApplicableTo);

            PayrollWarning warning = Assert.Single(shift.Warnings);
            Assert.Equal(PayrollWarningType.MinimumBreakTime, warning.WarningType);
            Assert.Equal("Break 1: a break of 30 minutes is due after 300 minutes worked", warning.Message);
            Assert.Empty(m_week.Day(Wed).Summary.Single().Warnings);
        }

        [Fact]
        public void ShiftOverMidnightIsSplitIntoTheDaysItFallsOn()
        {
            Penalty tools = new Penalty(Guid.NewGuid(), "Tool allowance");
            tools.PenaltyType.Classification = PenaltyClassification.GeneralAllowance;
            GeneralAllowancePenalty perHour = new GeneralAllowancePenalty(tools);
            perHour.PenaltyAllowanceType = PenaltyAllowanceType.LoadingPerHour;
            perHour.PenaltyAllowanceRate = 1.5;
            perHour.IsAutomaticallyCalculated = true;
            m_week.Container.AddRosterSundry(m_overnight.RosterDetailId, tools);

            m_week.Calculate();

            // 22:00-24:00 on Saturday and 00:00-06:00 less the 02:00 break on Sunday, the second
            // part counting on from the first; the sundry pays each of the 7.5 hours.
            Assert.Equal(new[]
            {
                "Normal Wages 0 2 x 20.00",
                "Normal Wages 0 5.5 x 20.00",
                "Tool allowance 4 7.5 x 1.50",
                "Meal allowance 4 1 x 12.00"
            }, m_week.Pay(Sat));
            Assert.Equal(new[] { Sat.AddHours(22), Sat.AddDays(1) }, m_overnight.Payroll.Take(2).Select(o => o.ApplicableFrom));
        }

        [Fact]
        public void MealAllowanceIsPaidOnceForEachDayWorkedOnItsLastShift()
        {
            m_week.Calculate();

            List<PayrollActivity> meals = m_week.PayrollEmployee.PayrollDates.SelectMany(o => o.Summary).SelectMany(o => o.Payroll)
                .Where(o => o.PenaltyId == m_meal.Id).ToList();

            Assert.Equal(new[] { Mon, Tue, Wed, Thu, Fri, Sat }, meals.Select(o => o.ApplicableFrom));
            Assert.Contains(m_week.Day(Thu).Summary[1].Payroll, o => o.PenaltyId == m_meal.Id);
            Assert.All(meals, o => Assert.Equal(PenaltyClassification.GeneralAllowance, o.Classification));
        }

        [Fact]
        public void RecurringPenaltyIsPaidOnceOnTheWeeksLastShiftAndADeductionTakenOff()
        {
            Penalty uniform = new Penalty(Guid.NewGuid(), "Uniform allowance"), parking = new Penalty(Guid.NewGuid(), "Parking") { IsDeduction = true };
            uniform.PenaltyType.Classification = PenaltyClassification.GeneralAllowance;
            m_week.Container.RecurringPenalties.Add(new RecurringPenalty { Employee = m_week.Employee, Penalty = uniform, Amount = 25 });
            m_week.Container.RecurringPenalties.Add(new RecurringPenalty { Employee = m_week.Employee, Penalty = parking, Amount = 5 });

            m_week.Calculate();

            PayrollActivity recurring = Assert.Single(m_week.PayrollEmployee.PayrollDates.SelectMany(o => o.Summary).SelectMany(o => o.Payroll),
                o => o.PenaltyId == uniform.Id);
            Assert.Equal("Uniform allowance 4 1 x 25.00", PayrollWeek.Describe(recurring));
            Assert.Equal(PayrollWeek.Weekending, recurring.ApplicableFrom);
            Assert.Contains(recurring, m_overnight.Payroll);
            Assert.Equal(-5m, m_overnight.Payroll.Single(o => o.PenaltyId == parking.Id).PayItemRate);
        }

        [Fact]
        public void WeeksPayIsTheSumOfItsDays()
        {
            List<PayrollActivity> week = m_week.Calculate().ToList();

            // Mon 275 + 12, Tue 150 + 12, Wed 240 + 12, Thu 160 + 15 + 12, Fri 140 + 20 + 12, Sat 150 + 12.
            Assert.Equal(18, week.Count);
            Assert.Equal(1222m, week.Sum(o => o.PayItemAmount));
            Assert.Equal(1222m, m_week.PayrollEmployee.PayrollAmount());
            Assert.False(m_week.PayrollEmployee.HasChanged);
        }

        [Fact]
        public void WarnsOfOverlapsWrongClassificationAuctionUnavailabilityAndExpiredVisa()
        {
            PayrollDetail kitchen = m_week.Shift(Tue, "16:00", "20:00");
            kitchen.Area = new SimpleArea { Id = Guid.NewGuid(), Description = "Kitchen" };
            kitchen.EmployeeTypeId = Guid.NewGuid();
            kitchen.AuctionId = 7;
            m_week.PayrollEmployee.Availability = new EmployeeAvailability(new[]
            {
                new EmployeeUnavailableRecord { EmployeeId = m_week.Employee.Id, DayOfWeek = DayOfWeek.Friday, StartTime = 900, EndTime = 1200 }
            });
            m_week.Employee.StartDate = new DateTime(2024, 6, 11);
            m_week.Employee.Visa.ExpiryMonths = 12;

            m_week.Calculate();

            string[] warnings = (from date in m_week.PayrollEmployee.PayrollDates
                                 from detail in date.Summary
                                 from warning in detail.Warnings
                                 select Warning(detail.StartTime.ToString("ddd HH:mm", CultureInfo.InvariantCulture), warning.WarningType)).ToArray();
            Assert.Equal(new[]
            {
                Warning("Tue 09:00", PayrollWarningType.RosterOverlap),
                Warning("Tue 16:00", PayrollWarningType.InvalidEmployeeType),
                Warning("Tue 16:00", PayrollWarningType.ShiftIsAuctioned),
                Warning("Tue 16:00", PayrollWarningType.RosterOverlap),
                Warning("Thu 07:00", PayrollWarningType.VisaExpired),
                Warning("Thu 15:00", PayrollWarningType.VisaExpired),
                Warning("Fri 09:00", PayrollWarningType.MinimumBreakTime),
                Warning("Fri 09:00", PayrollWarningType.Unavailable),
                Warning("Fri 09:00", PayrollWarningType.VisaExpired),
                Warning("Sat 22:00", PayrollWarningType.VisaExpired)
            }, warnings);
            Assert.Equal("Lee, Ann is rostered under an employee type and classification they do not have", kitchen.Warnings[0].Message);
        }

        private static string Warning(string shift, PayrollWarningType warningType)
        {
            return shift + " " + warningType;
        }
    }
}
