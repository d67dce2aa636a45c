/*
 * One recipient of an employee message: an employee, or an employee type or area whose employees
 * all receive it, with the employee's reading state or answer.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeMessageRecipient
    {
        public EmployeeMessageRecipient()
        {
            Description = string.Empty;
        }

        /// <summary>
        /// The employee's Id, or the employee type's or area's Id for those recipient types.
        /// </summary>
        public Guid Id { get; set; }
        public string Description { get; set; }
        public RecipientMessageType RecipientType { get; set; }
        public EmployeeMessageReadStatus Status { get; set; }
        public DateTime LastActionDate { get; set; }

        /// <summary>
        /// How often the employee has put the message aside unread.
        /// </summary>
        public int IgnoredCount { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
