/*
 * Message sending states: Unsent is 0, Sent is 1 and Retracted is 2, with their own converter.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(EmployeeMessageSentStatusTypeConverter))]
    public enum EmployeeMessageSentStatus
    {
        Unsent = 0,
        Sent = 1,
        Retracted = 2,

        /// <summary>
        /// A draft that has not been sent.
        /// </summary>
        NotSent = Unsent,
    }
}
