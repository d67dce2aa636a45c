namespace Workforce.LorlaTor.Core.AttendanceRecord
{
    /// <summary>
    /// An allowance on a time card: a number of units or a dollar value for an allowance number
    /// (item code) of the payroll product.
    /// </summary>
    public class Allowance
    {
        public Allowance()
        {
            AllowanceNumber = string.Empty;
        }

        public string AllowanceNumber { get; set; }

        /// <summary>
        /// Whether Value is a number of units rather than a dollar amount.
        /// </summary>
        public bool IsUnit { get; set; }

        public decimal Value { get; set; }
    }
}
