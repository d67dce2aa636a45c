/*
 * A type of employee (for example a casual bar attendant): the work type and wage rate its
 * employees are paid under, the break setup they follow and the penalties that apply to them. A
 * new type starts with empty parts, so callers can read their Ids without null checks.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeType : ICloneable
    {
        /// <summary>
        /// "Copy of " and 42 characters of the copied description fit exactly.
        /// </summary>
        public const int MaximumDescriptionLength = 50;

        public EmployeeType()
        {
            Description = string.Empty;
            IsActive = true;
            WorkType = new WorkType();
            WageRate = new WageRate();
            BreakTimeSetup = new BreakTimeSetup();
            Penalties = new Collection<Penalty>();
        }

        public EmployeeType(Guid id) : this()
        {
            Id = id;
        }

        public Guid Id { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int UpdateNumber { get; set; }
        public WorkType WorkType { get; set; }
        public WageRate WageRate { get; set; }
        public BreakTimeSetup BreakTimeSetup { get; set; }

        /// <summary>
        /// The penalties and allowances that apply to employees of this type, as the payroll
        /// engine loads them.
        /// </summary>
        public Collection<Penalty> Penalties { get; private set; }

        /// <summary>
        /// Copies the work type, wage rate and break setup as well, so the copy can be changed on
        /// its own.
        /// </summary>
        public object Clone()
        {
            EmployeeType result = (EmployeeType)MemberwiseClone();
            if (WorkType != null) result.WorkType = (WorkType)WorkType.Clone();
            if (WageRate != null) result.WageRate = (WageRate)WageRate.Clone();
            if (BreakTimeSetup != null) result.BreakTimeSetup = (BreakTimeSetup)BreakTimeSetup.Clone();
            result.Penalties = new Collection<Penalty>();
            result.Penalties.AddRange(Penalties);
            return result;
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
