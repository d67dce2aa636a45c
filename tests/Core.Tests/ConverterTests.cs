using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Core.Registration;
using Xunit;

namespace Core.Tests
{
    public class ConverterTests
    {
        private static string Text(object value)
        {
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToString(value);
        }

        [Fact]
        public void EveryEnumWithAConverterShowsItsDisplayText()
        {
            var enums = typeof(RosterStatus).Assembly.GetTypes()
                .Where(o => o.IsEnum && o.IsDefined(typeof(TypeConverterAttribute), false)).ToList();
            Assert.True(enums.Count >= 15);

            foreach (var type in enums)
            {
                var converter = TypeDescriptor.GetConverter(type);
                Assert.NotEqual(typeof(EnumConverter), converter.GetType());
                foreach (var value in Enum.GetValues(type))
                {
                    Assert.NotNull(converter.ConvertToString(value));
                }
            }

            Assert.Equal("Being Worked", Text(RosterStatus.BeingWorked));
            Assert.Equal("Start Break 1", Text(ClockType.Break1On));
            Assert.Equal("End Break 3", Text(ClockType.Break3Off));
            Assert.Equal("Manual Break 2", Text(ClockType.Break2Manual));
            Assert.Equal("General Public Holiday", Text(PublicDayType.GeneralPublicHoliday));
            Assert.Equal("Working Normal Hours", Text(PenaltyRuleProcessingInstruction.WorkingNormalHours));
            Assert.Equal("N/A", Text(RosterExportStatus.NotConfigured));
            Assert.Equal("SMS", Text(RosterExportType.Sms));
            Assert.Equal(string.Empty, Text(RosterExportType.None));
            Assert.Equal("Special Working Conditions", Text(PayrollReporting.SpecialWorkingConditions));
            Assert.Equal("Modified", Text(TimeAttendanceRosterDetailStatus.Changed));
            Assert.Equal("Second Break End", Text(TimeAttendanceType.SecondBreakEnd));
            Assert.Equal("Approved Record", Text(TimeAttendanceAdjustmentType.ApprovedRecord));
            Assert.Equal("Denied", Text(EmployeeLeaveRequestApprovalStatus.Denied));
            Assert.Equal("MYOB AccountRight Plus", Text(PayrollInterfaceType.MyobAccountRightPlus));

            // A revenue forecast describes itself starting with its method's text.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var config = new RevenueForecastDailyConfig
                {
                    BasedOnMethod = RevenueForecastMethodType.LastYearSameWeek,
                    IsRevenueAdjustedByPercentage = true,
                    AdjustmentAmount = -12.5m,
                };
                Assert.Equal("Same Week Last Year - 12.50%", config.LongDescription);

                config.BasedOnMethod = RevenueForecastMethodType.ThisYearToDateAverage;
                config.AdjustmentAmount = 0;
                Assert.Equal("This Year To Date Average", config.LongDescription);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MessageStatesRoundTripThroughTheirText()
        {
            foreach (var type in new[] { typeof(EmployeeMessageType), typeof(EmployeeMessageImportance), typeof(EmployeeMessageSentStatus), typeof(EmployeeMessageReadStatus) })
            {
                var converter = TypeDescriptor.GetConverter(type);
                Assert.True(converter.CanConvertFrom(typeof(string)));
                foreach (var value in Enum.GetValues(type))
                {
                    Assert.Equal(value, converter.ConvertFromString(converter.ConvertToString(value)));
                    Assert.Equal(value, converter.ConvertFromString(value.ToString().ToUpperInvariant()));
                }
            }

            Assert.Equal("Not Sent", Text(EmployeeMessageSentStatus.Unsent));
            Assert.Equal(EmployeeMessageSentStatus.Unsent, TypeDescriptor.GetConverter(typeof(EmployeeMessageSentStatus)).ConvertFromString(" not sent "));
            Assert.Equal("Yes / No / Maybe", Text(EmployeeMessageType.YesNoMaybe));
            Assert.Equal(EmployeeMessageType.AcceptReject, TypeDescriptor.GetConverter(typeof(EmployeeMessageType)).ConvertFromString("Accept / Reject"));
        }
    }
}
