/*
 * Disposable list contract that receives the whole LeaveEntitlement list in one call. Display
 * returns void, so it reports no outcome back.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ILeaveEntitlementListView : IDisposable
    {
        void AttachPresenter(LeaveEntitlementListPresenter presenter);
        void RemovePresenter();
        void SetLeaveEntitlementList(IEnumerable<LeaveEntitlement> list);
        void Display();
    }
}
