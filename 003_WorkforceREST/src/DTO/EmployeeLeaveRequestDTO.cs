/*
 * Leave request body, posted in a list by CalendarRESTManager.Request.
 */
using System;

namespace Workforce.REST.DTO
{
    public class EmployeeLeaveRequestDTO
    {
        public Guid Id { get; set; }
        public Guid EmployeeId { get; set; }
        public Guid GroupId { get; set; }
        public int ApprovalStatus { get; set; }
        /// <summary>
        /// All four date-times here are strings, so their text comes from the mapping of the core
        /// request, not from the JSON serializer's DateTime handling.
        /// </summary>
        public string RequestedDateTime { get; set; }
        public string ApprovalDateTime { get; set; }
        public string FromDateTime { get; set; }
        public string ToDateTime { get; set; }
        public string RequestReason { get; set; }
        public string DenialReason { get; set; }
        public DayTypeDTO DayType { get; set; }
        public SecurityUserDTO Approver { get; set; }      
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public bool IsCancellation { get; set; }
    }
}
