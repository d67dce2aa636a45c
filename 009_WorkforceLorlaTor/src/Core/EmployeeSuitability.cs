/*
 * Suitability results: Available and PartiallyAvailable are 0 and 1, and mismatch or conflict
 * results take 2 through 8.
 */
namespace Workforce.LorlaTor.Core
{
    public enum EmployeeSuitability
    {
        Available = 0,
        PartiallyAvailable = 1,
        InvalidEmployeeTypeWageRatesMatch = 2,
        InvalidEmployeeType = 3,
        AlreadyScheduled = 4,
        ConflictsWithCalendar = 5,
        ScheduledRDO = 6,
        InvalidAreaEmployee = 7,
        InvalidAreaEmployeeType = 8,

        /// <summary>
        /// Names the availability list and the shift auction use: an available employee is the
        /// preferred and qualified choice, a partially available one is suitable and partially
        /// qualified.
        /// </summary>
        Preferred = Available,
        Qualified = Available,
        Suitable = PartiallyAvailable,
        PartiallyQualified = PartiallyAvailable,
    }
}
