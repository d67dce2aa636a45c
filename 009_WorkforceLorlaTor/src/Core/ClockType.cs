/*
 * Clock events: ClockOn and ClockOff are 1–2, three on/off break pairs follow, and manual break
 * entries take 9–11.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(ClockTypeCodeStringConverter))]
    public enum ClockType
	{
		None = 0,

		ClockOn = 1,

		ClockOff = 2,

		Break1On = 3,

		Break1Off = 4,

		Break2On = 5,

		Break2Off = 6,

		Break3On = 7,

		Break3Off = 8,

		Break1Manual = 9,

		Break2Manual = 10,

		Break3Manual = 11,

		StartShift = ClockOn,

		EndShift = ClockOff,

		BreakStart1 = Break1On,

		BreakEnd1 = Break1Off,

		BreakStart2 = Break2On,

		BreakEnd2 = Break2Off,

		BreakStart3 = Break3On,

		BreakEnd3 = Break3Off,
	}
}
