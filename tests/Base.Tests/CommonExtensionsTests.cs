using System;
using RENDALOR.Common.Extensions;
using Xunit;

namespace Base.Tests
{
    public class CommonExtensionsTests
    {
        [Fact]
        public void TimesAreEncodedToAndDecodedFromHhmm()
        {
            var day = new DateTime(2024, 3, 5, 7, 12, 40);

            Assert.Equal(new DateTime(2024, 3, 5, 18, 30, 0), day.EncodeTime(1830));
            Assert.Equal(new DateTime(2024, 3, 5, 9, 30, 0), day.EncodeTime(930));
            Assert.Equal(1830, new DateTime(2024, 3, 5, 18, 30, 59).DecodeTime());
            Assert.Equal(new DateTime(2000, 1, 1, 9, 30, 0), 930.ToDateTime());
            Assert.Equal(new DateTime(2000, 1, 1, 0, 5, 0), 5.ToDateTime());
            Assert.Equal(1330, new DateTime(2000, 1, 1, 13, 30, 0).ToInteger());
            Assert.True(new DateTime(2024, 3, 5, 17, 30, 0).Between(day, 900, 1730));
            Assert.False(new DateTime(2024, 3, 5, 17, 31, 0).Between(day, 900, 1730));
            Assert.Equal("-01:30", (-90).MinutesToDuration());
            Assert.Equal("7:30", DateExtensions.DisplayHoursAndMinutes(7.5m));
            Assert.Equal("7:03", DateExtensions.DisplayHoursAndMinutes(7.05m));

            Assert.Equal(DateTime.Today.AddHours(21).AddMinutes(30), DateExtensions.ParseDateTime("9:30p"));
            Assert.Equal(DateTime.Today, DateExtensions.ParseDateTime("12a"));
            Assert.Equal(DateTime.MinValue, DateExtensions.ParseDateTime("975"));
        }

        [Fact]
        public void WeekEndingsAndFinancialWeeksAreFound()
        {
            var wednesday = new DateTime(2024, 7, 3, 14, 0, 0);

            // A week starting Monday ends on Sunday, one starting Sunday ends on Saturday.
            Assert.Equal(new DateTime(2024, 7, 7, 14, 0, 0), wednesday.Weekending(DayOfWeek.Monday));
            Assert.Equal(new DateTime(2024, 7, 6, 14, 0, 0), wednesday.Weekending(DayOfWeek.Sunday));
            Assert.Equal(new DateTime(2024, 7, 7), new DateTime(2024, 7, 7).Weekending(DayOfWeek.Monday));

            Assert.Equal(new DateTime(2024, 7, 1), new DateTime(2024, 7, 7).DateInWeekending(DayOfWeek.Monday));
            Assert.Equal(new DateTime(2024, 7, 2, 10, 15, 0),
                new DateTime(2020, 1, 7, 10, 15, 0).RebaseDate(new DateTime(2024, 7, 7)));

            // Week 1 is the week ending on or after 1 July; a late-June day whose week ends in July counts in the new year.
            Assert.Equal(1, wednesday.WeekNumber(DayOfWeek.Monday));
            Assert.Equal(2, new DateTime(2024, 7, 10).WeekNumber(DayOfWeek.Monday));
            Assert.Equal(53, new DateTime(2024, 6, 26).WeekNumber(DayOfWeek.Monday));
            Assert.Equal(1, new DateTime(2025, 6, 30).WeekNumber(DayOfWeek.Monday));
            Assert.Equal(new DateTime(2023, 7, 1), new DateTime(2024, 3, 10).FinancialYearStart());
            Assert.Equal(2, new DateTime(2024, 7, 1).DateDiff(DateInterval.Week, new DateTime(2024, 7, 11)));
        }

        [Fact]
        public void StringHelpersSliceWrapAndCapitalise()
        {
            Assert.Equal("abc", "abc".Left(5));
            Assert.Equal("lo", "hello".Right(2));
            Assert.Equal(string.Empty, "abc".Right(5));
            Assert.Equal("ell", "hello".Mid(1, 3));
            Assert.Equal("llo", "hello".Mid(2));
            Assert.Equal("el", StringExtensions.Substring("hello", 1, 3));

            Assert.Equal("the quick\nbrown", "the quick brown".Wrap(10, "\n", false));
            Assert.Equal("abcdefghij\nklmnopqrst\nuvwxy", "abcdefghijklmnopqrstuvwxy".Wrap(10, "\n", true));
            Assert.Equal("abcdefghijklmnopqrstuvwxy\nend", "abcdefghijklmnopqrstuvwxy end".Wrap(10, "\n", false));

            Assert.Equal("I Am FINE", "i am FINE".Capitalise());
            Assert.Equal("I aM.Fine", "i aM.fine".Capitalise('.'));
            Assert.Equal("I Am Fine", "i am FINE".CapitaliseFully());
            Assert.Equal("i am fINE", "I am FINE".Uncapitalize());
            Assert.Equal("BJ", "Ben J.Lee".Initials());
            Assert.Equal("BJL", "Ben J.Lee".Initials(' ', '.'));
            Assert.Equal("abc", "a-b_c".RemoveChars('-', '_'));
        }
    }
}
