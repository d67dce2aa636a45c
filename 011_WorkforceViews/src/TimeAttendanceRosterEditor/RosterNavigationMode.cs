/*
 * Selects navigation by Date, the default 0, or by weekending.
 */
namespace Workforce.Views.TimeAttendanceRosterEditor
{
    public enum RosterNavigationMode
    {
        Date,
        weekending
    }
}
