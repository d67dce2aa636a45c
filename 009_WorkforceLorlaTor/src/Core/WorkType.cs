/*
 * The kind of employment of an employee type (casual, part time, full time...), identified by an
 * int Id that matches WorkTypeCode. The static members name the work types the payroll exports
 * and leave screens test for; a WorkType converts to its Id, so it compares with an int Id.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class WorkType : ICloneable
    {
        /// <summary>
        /// Work types whose wage rate has no award classifications.
        /// </summary>
        public enum WorkTypeClassification
        {
            Business = (int)WorkTypeCode.Salary,
        }

        public static readonly WorkType Casual = new WorkType(WorkTypeCode.Casual);
        public static readonly WorkType Part = new WorkType(WorkTypeCode.PartTime);
        public static readonly WorkType Permanent = new WorkType(WorkTypeCode.FullTime);
        public static readonly WorkType Contract = new WorkType(WorkTypeCode.FixedTerm);
        public static readonly WorkType WorkAsRequired = new WorkType(5);

        public WorkType()
        {
            Code = string.Empty;
            Description = string.Empty;
        }

        public WorkType(WorkTypeCode workTypeCode) : this((int)workTypeCode)
        {
        }

        private WorkType(int id) : this()
        {
            Id = id;
        }

        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Employees of this work type must have a standard working week.
        /// </summary>
        public bool RequiresStandardWorkingWeek { get; set; }
        /// <summary>
        /// Employees of this work type are paid leave for a public holiday on a normal or part day
        /// of their standard week.
        /// </summary>
        public bool IsElegibleForPublicHolidayLeave { get; set; }
        /// <summary>
        /// Employees of this work type are owed a day off for a public holiday on their ordinary day
        /// off.
        /// </summary>
        public bool IsElegibleForPublicHolidayDayOffOwing { get; set; }

        /// <summary>
        /// The Id as T (e.g. int).
        /// </summary>
        public T GetKeyValue<T>()
        {
            return (T)Convert.ChangeType(Id, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public static implicit operator int(WorkType workType)
        {
            return workType.Id;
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
