using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The payroll department code of an area at a payroll location.
    /// </summary>
    public class DepartmentCode
    {
        /// <summary>
        /// The code of records that have no department.
        /// </summary>
        public static readonly DepartmentCode EmptyCode = new DepartmentCode();

        public DepartmentCode()
        {
            Code = string.Empty;
            Label = string.Empty;
        }

        public Guid Id { get; set; }

        public Guid AreaId { get; set; }

        public Guid LocationId { get; set; }

        public string Code { get; set; }

        public string Label { get; set; }

        public override string ToString()
        {
            return Code;
        }
    }
}
