/*
 * A category of day in a standard working week (normal day, part day, rostered day off...), with
 * the colour and image it shows with. Normal, PartDay and RDO are the system categories, which the
 * payroll engine tests for by Id and which cannot be deleted.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class WorkingHoursCategory : ICloneable, IIdentifiable
    {
        public static readonly WorkingHoursCategory Normal = new WorkingHoursCategory(new Guid("6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C01"), "Normal");
        public static readonly WorkingHoursCategory PartDay = new WorkingHoursCategory(new Guid("6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C02"), "Part Day");
        public static readonly WorkingHoursCategory RDO = new WorkingHoursCategory(new Guid("6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C03"), "RDO");

        public WorkingHoursCategory() : this(Guid.Empty, string.Empty)
        {
        }

        public WorkingHoursCategory(Guid id, string description)
        {
            Id = id;
            Description = description;
            ImageId = Guid.Empty;
        }

        public Guid Id { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ARGB value of the colour.
        /// </summary>
        public int Colour { get; set; }
        public Guid ImageId { get; set; }

        public static bool IsSystemCategory(Guid id)
        {
            return id == Normal.Id || id == PartDay.Id || id == RDO.Id;
        }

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
