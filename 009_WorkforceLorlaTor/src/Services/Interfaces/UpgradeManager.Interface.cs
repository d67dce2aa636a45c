/*
 * Declares recording an application version and reading back the current one.
 */
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
	public interface IApplicationVersionManager
	{
		void CreateVersion(ApplicationVersion version);
		ApplicationVersion RetrieveCurrentVersion();
	}
}
