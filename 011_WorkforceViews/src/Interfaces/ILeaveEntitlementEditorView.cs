/*
 * Disposable editor contract that edits one LeaveEntitlement through a read-write property. Its
 * DayType choices are supplied as a single sequence through SetLeaveTypes.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ILeaveEntitlementEditorView : IDisposable
	{
        void SetLeaveTypes(IEnumerable<DayType> list);
		bool Display();
        void AttachPresenter(LeaveEntitlementEditorPresenter presenter);
		void RemovePresenter();
        LeaveEntitlement Entitlement { get; set; }
    }
}
