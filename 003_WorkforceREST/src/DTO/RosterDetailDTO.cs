/*
 * Describes one roster entry, nesting area, employee, security user, leave and code objects.
 * Scheduled and Actual each hold a RosterDateTimeDTO, and the employee type and classification
 * code are likewise split into scheduled and actual Guids. RosterDetailDate and ApproveDateTime
 * are strings rather than DateTime, unlike RosterDetailSummaryDTO.RosterDetailDate, so their
 * format is whatever the service sends.
 */
using System;

namespace Workforce.REST.DTO
{
    public class RosterDetailDTO
    {
        public Guid Id { get; set; }
        public Guid RosterId { get; set; }
        public Guid ActualEmployeeTypeId { get; set; }
        public Guid ActualClassificationCodeId { get; set; }
        public Guid ScheduledEmployeeTypeId { get; set; }
        public Guid ScheduledClassificationCodeId { get; set; }
        public AreaDTO Area { get; set; }
        public bool IsApproved { get; set; }
        public bool IsWorked { get; set; }
        public string RosterDetailDate { get; set; }
        public decimal BaseHourlyRate { get; set; }
        public decimal AppliedWageRate { get; set; }
        public RosterDateTimeDTO Actual { get; set; }
        public RosterDateTimeDTO Scheduled { get; set; }
        public SecurityUserDTO EarlyStartApprovedByUser { get; set; }
        public SecurityUserDTO LateFinishApprovedByUser { get; set; }
        public EmployeeDTO Employee { get; set; }
        public LeaveDTO NotAvailable { get; set; }
        public int Status { get; set; }
        public int SourceExternal { get; set; }
        public string ApproveDateTime { get; set; }
        public SecurityUserDTO ApprovingUser { get; set; }
        public CodeDTO ActualDutyCode { get; set; }
        public CodeDTO ScheduledDutyCode { get; set; }
        public int AuctionId { get; set; }

    }
}
