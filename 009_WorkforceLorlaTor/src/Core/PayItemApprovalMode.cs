/*
 * Pay item approval modes, where ApprovedAndLocked is 0 and so is the enum's default value.
 */
namespace Workforce.LorlaTor.Core
{
	public enum PayItemApprovalMode
	{
		ApprovedAndLocked = 0,
		AutoApproval = 1,
		ManualApproval = 2,

		ApprovalNotRequired = AutoApproval,
	}
}
