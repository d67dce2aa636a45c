/*
 * A notification delegate that receives only the sender, with no event arguments.
 */
#pragma warning disable 1591

namespace Workforce.LorlaTor.Core
{
	public delegate void NotifyHandler(object sender);
}
