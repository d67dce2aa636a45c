/*
 * A kind of day an employee can have instead of work (annual leave, sick leave, unavailable...):
 * whether it is leave, paid leave, offered for kiosk leave requests, shown as a liability (after
 * how many years), and whether it is active. Shows as its description.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class DayType : ICloneable
    {
        public DayType() : this(0, string.Empty)
        {
        }

        public DayType(int id, string description)
        {
            Id = id;
            Description = description;
            Active = true;
        }

        public int Id { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public bool IsLeave { get; set; }
        public bool IsLeavePaid { get; set; }
        public bool IsKioskLeaveRequest { get; set; }
        public bool IsLiability { get; set; }
        public int ShowLiabilityAfterYears { get; set; }
        public int UpdateNumber { get; set; }

        public override string ToString()
        {
            return Description;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
