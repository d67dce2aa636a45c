/*
 * Declares the store for interface audit entries: adding one, purging, listing all or by integer
 * interface type id with a filtered flag, and listing the interface types.
 */
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
	public interface IAuditManager
	{
		//-------------- AuditManager -----------------
		void Create(InterfaceAudit audit);
		void Purge();
		System.Collections.ObjectModel.Collection<Core.InterfaceAudit> RetrieveList(bool filtered);
		System.Collections.ObjectModel.Collection<Core.InterfaceAudit> RetrieveList(int interfaceTypeId, bool filtered);
		System.Collections.ObjectModel.Collection<Core.InterfaceType> RetrieveInterfaceType();
	}
}
