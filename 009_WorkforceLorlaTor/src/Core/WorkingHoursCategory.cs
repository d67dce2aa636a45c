/*
 * A category of day in a standard working week (normal day, part day, rostered day off...), with
 * the colour and image it shows with. Normal, PartDay and RDO are the system categories, which the
 * payroll engine tests for by Id and which cannot be deleted.
 */
using System;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.LorlaTor.Core
{
    public class WorkingHoursCategory : ICloneable, IIdentifiable
    {
        public static readonly WorkingHoursCategory Normal = new WorkingHoursCategory(new Guid("6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C01"), "Normal");
        public static readonly WorkingHoursCategory PartDay = new WorkingHoursCategory(new Guid("6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C02"), "Part Day");
        public static readonly WorkingHoursCategory RDO = new WorkingHoursCategory(new Guid("6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C03"), "RDO");

        /// <summary>
        /// A new category keeps Guid.Empty as its Id until it is saved (so that it is created, not
        /// updated), but has a key of its own to be told apart from other new categories in a list
        /// of changes (IIdentifiable.Id).
        /// </summary>
        public WorkingHoursCategory() : this(Guid.Empty, string.Empty)
        {
            m_newKey = Guid.NewGuid().ToComb();
        }

        public WorkingHoursCategory(Guid id, string description)
        {
            Id = id;
            Description = description;
            ImageId = Guid.Empty;
        }

        private readonly Guid m_newKey;

        public Guid Id { get; set; }

        Guid IIdentifiable.Id
        {
            get { return Id == Guid.Empty ? m_newKey : Id; }
        }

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
