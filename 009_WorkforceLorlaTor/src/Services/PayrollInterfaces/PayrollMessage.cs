/*
 * Holds a message text and the employee it concerns. The shorter constructors chain to the
 * two-argument one and fill any omitted value with an empty string, not null.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class PayrollMessage
    {
        public PayrollMessage() : this(string.Empty, string.Empty)
        {
        }

        public PayrollMessage(string message):  this(message, string.Empty)
        {
        }

        public PayrollMessage(string message, string employee)
        {
            Message = message;
            Employee = employee;
        }

        public string Employee { get; set; }

        public string Message { get; set; }
    }
}
