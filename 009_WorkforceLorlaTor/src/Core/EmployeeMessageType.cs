/*
 * Message kinds: Standard, then yes/no, yes/no/maybe and accept/reject, numbered 0–3.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(EmployeeMessageTypeTypeConverter))]
    public enum EmployeeMessageType
    {
        Standard = 0,
        YesNo = 1,
        YesNoMaybe = 2,
        AcceptReject = 3,
    }
}
