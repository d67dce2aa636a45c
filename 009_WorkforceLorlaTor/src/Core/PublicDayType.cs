/*
 * Public day kinds with explicit values 35–37 and None at 0, converted by
 * PublicDayTypeStringConverter.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
#pragma warning disable 1591
    [TypeConverter(typeof(PublicDayTypeStringConverter))]
    public enum PublicDayType
    {
        None = 0,

        NormalDay = 35,
        GeneralPublicHoliday = 36,
        LimitedPublicHoliday = 37,

        // The holiday that lasts the whole day.
        FullDay = GeneralPublicHoliday,
    }
}
