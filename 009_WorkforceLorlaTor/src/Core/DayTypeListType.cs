/*
 * Day type list filters, numbered from All at 0 to Liability at 5.
 */
namespace Workforce.LorlaTor.Core
{
    public enum DayTypeListType
    {
        All = 0,
        Planning = 1,
        Historical = 2,
        Leave = 3,
        Kiosk=4,
        Liability=5,
        AllDayTypes = All,
        KioskLeaveRequest = Kiosk,
        LeaveRequest = Kiosk,
    }
}
