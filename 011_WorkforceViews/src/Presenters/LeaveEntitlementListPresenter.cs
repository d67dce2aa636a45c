using System;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// This class controls the flow of a LeaveEntitlementListView. It relies on the view to be set with
    /// a user defined presenter which will call intermediate methods to provide control over
    /// the flow.
    /// </summary>
    public class LeaveEntitlementListPresenter : IDisposable
    {
        private ILeaveEntitlementListView mView;
        private ILeaveEntitlementManager mEntitlementManager;

        public LeaveEntitlementListPresenter( ILeaveEntitlementListView view, ILeaveEntitlementManager entitlementManager )
        {
            if( view == null )
            {
                throw new ArgumentNullException( "view" );
            }
            mView = view;

            
            if ( entitlementManager == null )
            {
                throw new ArgumentNullException("entitlementManager");
            }
            mEntitlementManager = entitlementManager;
        }

        public void Display()
        {
            mView.AttachPresenter( this );

            try
            {
                mView.SetLeaveEntitlementList(mEntitlementManager.RetrieveList());

                // call the method to show the view. 
                mView.Display();
            }
            finally
            {
                mView.RemovePresenter();
            }
        }

        public void Delete( LeaveEntitlement entitlement)
        {
            if (entitlement != null)
            {
                mEntitlementManager.Delete(entitlement);
                Refresh();
            }
        }

        public void Refresh()
        {
            mView.SetLeaveEntitlementList(mEntitlementManager.RetrieveList());
        }

        public bool IsLinked( LeaveEntitlement entitlement )
        {
            return mEntitlementManager.IsLinkedToEmployee( entitlement );
        }

        #region IDisposable Members

        public void Dispose()
        {
            mView.Dispose();
        }

        #endregion
    }
}
