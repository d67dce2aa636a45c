/*
 * Units of time with implicit values in listed order, from Day at 0 to Year at 7.
 */
namespace Workforce.LorlaTor.Core
{
	public enum DateInterval
	{
		Day,
		Hour,
		Minute,
		Month,
		Quarter,
		Second,
		Week,
		Year
	}
}
