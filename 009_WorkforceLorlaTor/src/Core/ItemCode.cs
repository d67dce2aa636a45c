/*
 * A payroll item code (pay code of the payroll product) with its category and flags. CategoryId
 * holds an ItemCodeCategory number.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class ItemCode : ICloneable, IIdentifiable
    {
        /// <summary>
        /// The category of base (ordinary) rate item codes, used when a code has no category.
        /// </summary>
        public const int ItemCategory_Base = (int)ItemCodeCategory.Ordinary;

        public ItemCode()
        {
            Code = string.Empty;
        }

        public ItemCode(Guid id, string code)
        {
            Id = id;
            Code = code;
        }

        public Guid Id { get; set; }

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
