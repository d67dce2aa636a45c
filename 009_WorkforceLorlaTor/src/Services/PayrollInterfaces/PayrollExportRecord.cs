/*
 * One line of payroll for an export: an employee's quantity, rate and amount of one item code in a
 * department, for a period ending, with the flags that tell the exporters what kind of pay it is.
 * GenericPayrollImporter reads these from the payroll activity; each product's exporter writes
 * them in its own format.
 */
using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class PayrollExportRecord : ICloneable
    {
        public PayrollExportRecord()
        {
            EmployeeCode = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            ItemCode = string.Empty;
            DepartmentCode = string.Empty;
            SiteCode = string.Empty;
            Comment = string.Empty;
            ClassificationDescription = string.Empty;
        }

        public DateTime PeriodEnding { get; set; }

        public string EmployeeCode { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// The employee as messages show one: "LastName, FirstName".
        /// </summary>
        public string EmployeeName
        {
            get { return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, {1}", LastName, FirstName); }
        }

        public string ItemCode { get; set; }

        /// <summary>
        /// The category of the item code (ItemCodeCategory number).
        /// </summary>
        public int ItemCategoryId { get; set; }

        public Guid AreaId { get; set; }

        public string DepartmentCode { get; set; }

        public string SiteCode { get; set; }

        public string ClassificationDescription { get; set; }

        public string Comment { get; set; }

        public decimal Quantity { get; set; }

        public decimal Rate { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Multiple of the base rate for overtime (1.5, 2.0...); 0 when not overtime.
        /// </summary>
        public decimal OvertimeFactor { get; set; }

        public DateTime RosterDetailDate { get; set; }

        public DateTime ApplicableFrom { get; set; }

        public DateTime ApplicableTo { get; set; }

        public bool ProRataTax { get; set; }

        public bool IsAllowance { get; set; }

        public bool IsDeduction { get; set; }

        public bool IsSuperGuarantee { get; set; }

        public bool IsLeave { get; set; }

        /// <summary>
        /// The employee is salaried: exporters pay the employee's standard hours rather than the hours worked.
        /// </summary>
        public bool IsSalary { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
