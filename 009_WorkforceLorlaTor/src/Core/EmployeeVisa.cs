/*
 * A kind of work visa: how many months after starting it runs out (0 for never) and the most
 * hours a week its holder may be rostered (0 for no limit).
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeVisa : ICloneable
    {
        public EmployeeVisa()
        {
            Description = string.Empty;
        }

        public EmployeeVisa(Guid groupId, Guid id, string description)
        {
            GroupId = groupId;
            Id = id;
            Description = description;
        }

        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public string Description { get; set; }
        public int ExpiryMonths { get; set; }
        public int MaximumHoursPerWeek { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
