/*
 * Drives the leave entitlement editor dialog. AddNew or EditExisting attaches this presenter,
 * gives the view the active leave day types and shows it. While the dialog is open, the view calls
 * Apply to persist the entitlement it currently holds. The presenter remembers the Id of the
 * entitlement so that repeated saves target the same record.
 */
using System;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// This class controls the flow of a LeaveEntitlementEditorView. It relies on the view to be configured
    /// with a user defined presenter which will call intermediate methods to provide control over
    /// the flow.
    /// </summary>
    public class LeaveEntitlementEditorPresenter : IDisposable
    {
        private ILeaveEntitlementEditorView mView;
        private ILeaveEntitlementManager mEntitlementManager;
        private IDayTypeManager mDayTypeManager;

        /// <summary>
        /// Guid.Empty until EditExisting or a save assigns it; Save stamps it onto the view's
        /// entitlement before persisting.
        /// </summary>
        private Guid mId = Guid.Empty;

        public LeaveEntitlementEditorPresenter( ILeaveEntitlementEditorView view, ILeaveEntitlementManager entitlementManager, IDayTypeManager dayTypeManager )
        {
            if( view == null )
            {
                throw new ArgumentNullException("view");
            }
            mView = view;

            if( entitlementManager == null )
            {
                throw new ArgumentNullException( "entitlementManager");
            }
            mEntitlementManager = entitlementManager;

            if( dayTypeManager == null )
                throw new ArgumentNullException( "dayTypeManager" );
            mDayTypeManager = dayTypeManager;
        }
       
        /// <summary>
        /// Show a new Leave Entitlement editor dialog
        /// </summary>
        public void AddNew()
        {
            // The presenter is attached only while the dialog is shown, and the finally block
            // detaches it even if loading the leave types throws.
            mView.AttachPresenter( this );

            try
            {
                mView.SetLeaveTypes( mDayTypeManager.RetrieveActiveList( DayTypeListType.Leave ) );
                mView.Display();
            }
            finally
            {
                mView.RemovePresenter();
            }
        }

        /// <summary>
        /// Show the Leave Entitlement editor dialog for the given Leave Entitlement
        /// </summary>
        /// <param name="entitlement"></param>
        public void EditExisting( LeaveEntitlement entitlement )
        {
            mView.AttachPresenter( this );

            try
            {
                // Applicable hours are loaded only for the OnlyCertainDaysApply rule, while leave
                // hours are loaded for every rule type.
                if ( entitlement.RuleType == LeaveEntitlementRuleType.OnlyCertainDaysApply )
                    entitlement.SetApplicableHours( mEntitlementManager.RetrieveApplicableHours( entitlement ) );

                entitlement.SetLeaveHours( mEntitlementManager.RetrieveLeaveHours( entitlement ) );
                mId = entitlement.Id;

                mView.SetLeaveTypes( mDayTypeManager.RetrieveActiveList( DayTypeListType.Leave ) );
                mView.Entitlement = entitlement;
                mView.Display();
            }
            finally
            {
                mView.RemovePresenter();
            }
        }

        private void Save( LeaveEntitlement entitlement )
        {
            // Overwrites whatever Id the view's entitlement carries with the remembered one, then
            // keeps the Id it has after Persist, so a second Apply on a new entitlement reuses the
            // Id from the first.
            entitlement.Id = mId;
            mEntitlementManager.Persist( entitlement );
            mId = entitlement.Id;
        }

        public void Apply()
        {
            Save(mView.Entitlement);    
        }

        #region IDisposable Members

        public void Dispose()
        {
            mView.Dispose();
        }

        #endregion
    }
}
