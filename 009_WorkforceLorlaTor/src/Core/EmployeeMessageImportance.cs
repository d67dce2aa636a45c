/*
 * Message importance, ordered from Low at 0 to Critical at 3, with its own converter.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(EmployeeMessageImportanceTypeConverter))]
    public enum EmployeeMessageImportance
    {
		Low = 0,
		Medium = 1,
		High = 2,
		Critical = 3,
    }
}
