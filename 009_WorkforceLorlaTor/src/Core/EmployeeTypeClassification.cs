/*
 * An employee type and wage classification that an employee may be rostered as. The employee's
 * first classification (IsFirst) is the default one. A new classification starts with empty parts
 * whose Ids callers can read or set.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeTypeClassification : ICloneable
    {
        public EmployeeTypeClassification()
        {
            Employee = new Employee();
            EmployeeType = new EmployeeType();
            WageClassification = new WageClassification();
        }

        public EmployeeTypeClassification(Guid employeeTypeId, Guid wageClassificationId)
            : this()
        {
            EmployeeType.Id = employeeTypeId;
            WageClassification.Id = wageClassificationId;
        }

        public EmployeeTypeClassification(Guid employeeTypeId, Guid wageClassificationId, bool isFirst)
            : this(employeeTypeId, wageClassificationId)
        {
            IsFirst = isFirst;
        }

        public Employee Employee { get; set; }
        public EmployeeType EmployeeType { get; set; }
        public WageClassification WageClassification { get; set; }

        /// <summary>
        /// Marks the employee's default classification.
        /// </summary>
        public bool IsFirst { get; set; }

        /// <summary>
        /// The hourly rate of the wage classification, before any loading of a derived wage rate.
        /// </summary>
        public decimal BaseWageRate()
        {
            return WageClassification.Rate;
        }

        /// <summary>
        /// The hourly rate paid under the employee type's wage rate: the base rate plus the loading
        /// when that wage rate is derived from another.
        /// </summary>
        public decimal AppliedWageRate()
        {
            return EmployeeType.WageRate.AppliedRate(WageClassification);
        }

        /// <summary>
        /// The hourly rate leave is paid at, which is the base rate.
        /// </summary>
        public decimal LeaveWageRate()
        {
            return BaseWageRate();
        }

        /// <summary>
        /// Copies the employee type and wage classification too; the employee stays shared.
        /// </summary>
        public object Clone()
        {
            EmployeeTypeClassification result = (EmployeeTypeClassification)MemberwiseClone();
            if (EmployeeType != null) result.EmployeeType = (EmployeeType)EmployeeType.Clone();
            if (WageClassification != null) result.WageClassification = (WageClassification)WageClassification.Clone();
            return result;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} - {1}", EmployeeType, WageClassification);
        }
    }
}
