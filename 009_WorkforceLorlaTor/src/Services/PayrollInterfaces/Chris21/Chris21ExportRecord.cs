using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Chris21
{
    /// <summary>
    /// One line of a Chris21 time card batch: an adjustment (item) code of a staff member for a date,
    /// cost centre and area, with the hours as digits with two implied decimals ("750" is 7.50) and,
    /// for leave, its start and end.
    /// </summary>
    public class Chris21ExportRecord
    {
        public Chris21ExportRecord()
        {
            StaffMemberNumber = string.Empty;
            AdjustmentCode = string.Empty;
            Hours = string.Empty;
            CostCentreCode = string.Empty;
            AreaCode = string.Empty;
        }

        public string StaffMemberNumber { get; set; }
        public DateTime Date { get; set; }
        public string AdjustmentCode { get; set; }
        public string Hours { get; set; }
        public string CostCentreCode { get; set; }
        public string AreaCode { get; set; }
        public DateTime LeaveStartDate { get; set; }
        public DateTime LeaveEndDate { get; set; }
    }
}
