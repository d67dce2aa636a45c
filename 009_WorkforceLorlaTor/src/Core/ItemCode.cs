/*
 * A payroll item code (pay code of the payroll product) with its category and flags. CategoryId
 * holds an ItemCodeCategory number.
 */
using System;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.LorlaTor.Core
{
    public class ItemCode : ICloneable, IIdentifiable
    {
        /// <summary>
        /// The category of base (ordinary) rate item codes, used when a code has no category.
        /// </summary>
        public const int ItemCategory_Base = (int)ItemCodeCategory.Ordinary;

        /// <summary>
        /// A new code keeps Guid.Empty as its Id until it is saved (so that it is created, not
        /// updated), but has a key of its own to be told apart from other new codes in a list of
        /// changes (IIdentifiable.Id).
        /// </summary>
        public ItemCode()
        {
            Code = string.Empty;
            m_newKey = Guid.NewGuid().ToComb();
        }

        public ItemCode(Guid id, string code)
        {
            Id = id;
            Code = code;
        }

        private readonly Guid m_newKey;

        public Guid Id { get; set; }

        Guid IIdentifiable.Id
        {
            get { return Id == Guid.Empty ? m_newKey : Id; }
        }

        public string Code { get; set; }

        public int CategoryId { get; set; }

        public bool IsDeduction { get; set; }

        public bool IsAfterTax { get; set; }

        public bool IsSuperGuarantee { get; set; }

        public int ItemId { get; set; }

        public bool ExportToXero { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Code;
        }
    }
}
