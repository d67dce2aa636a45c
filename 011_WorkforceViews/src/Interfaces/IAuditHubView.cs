/*
 * Declares a disposable audit view that receives whole collections of audit entries and interface
 * types at once, has its presenter attached and detached, and is shown by Display.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces{

    public interface IAuditHubView:IDisposable
    {
        void AddAuditLog(Collection<InterfaceAudit> audits);
        void AddTypes(Collection<InterfaceType> types);
        void AttachPresenter(Presenters.AuditHubPresenter presenter);
        void DetachPresenter();      
        void Display();
    }     
}
