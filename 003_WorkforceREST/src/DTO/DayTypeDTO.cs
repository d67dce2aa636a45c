/*
 * Day type record with an integer id, the key DayTypeRESTManager.Retrieve uses, plus flags for
 * availability, leave handling and list membership.
 */
namespace Workforce.REST.DTO
{
    public class DayTypeDTO
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool IsAvailable { get; set; }
        public bool InPlanningList { get; set; }
        /// <summary>
        /// LeaveLoading is decimal, so fractional loadings keep exact base-ten values.
        /// </summary>
        public decimal LeaveLoading { get; set; }
        public int TypeIndicator { get; set; }
        public bool IsLeave { get; set; }
        public bool IsLeavePaid { get; set; }
        public bool IsKioskLeaveRequest { get; set; }
        public bool InHistoricalList { get; set; }
        public bool IsLiability { get; set; }
        
    }
}
