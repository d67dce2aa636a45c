using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The Wage Easy award key used for an employee type and working hours.
    /// </summary>
    public class WageEasyAward
    {
        public WageEasyAward()
        {
            WageEasyAwardKey = string.Empty;
            Description = string.Empty;
        }

        public Guid Id { get; set; }

        public Guid EmployeeTypeId { get; set; }

        public Guid WorkingHoursId { get; set; }

        public string WageEasyAwardKey { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
