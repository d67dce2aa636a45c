/*
 * Combines reading states (Unread, Read, Ignored) with answer values Yes, No, Accept, Reject and
 * Maybe, numbered 3–7.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(EmployeeMessageReadStatusTypeConverter))]
    public enum EmployeeMessageReadStatus
    {
        Unread = 0,
        Read = 1,
        Ignored = 2,
		Yes = 3,
		No = 4,
        Accept = 5,
        Reject = 6,
        Maybe = 7,
    }
}
