/*
 * Pay item categories: Standard is 0, Penalty is 1 and Leave is 2.
 */
namespace Workforce.LorlaTor.Core
{
    public enum PayItemTypeCode
	{
		Standard = 0,

		Penalty = 1,

		Leave = 2,
	}
}
