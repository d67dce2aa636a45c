using System.ComponentModel;
using Workforce.Views.Presenters.RosterList;
using Xunit;

namespace Views.Tests
{
    public class ConverterTests
    {
        [Theory]
        [InlineData(RosterListMode.None, "None")]
        [InlineData(RosterListMode.Schedules, "Schedules")]
        [InlineData(RosterListMode.RostersBeingWorked, "Rosters being worked")]
        [InlineData(RosterListMode.TemplateRosters, "Template Rosters")]
        [InlineData(RosterListMode.CompletedRosters, "Completed Rosters")]
        [InlineData(RosterListMode.Shifts, "Shifts")]
        public void RosterListModeShowsItsListName(RosterListMode mode, string text)
        {
            Assert.Equal(text, TypeDescriptor.GetConverter(typeof(RosterListMode)).ConvertToString(mode));
        }
    }
}
