/*
 * Shows a modal reason picker whose first entry is the cancel reason, followed by the reasons the
 * adjustment manager returns. It returns the value held in Reason when the view reports
 * acceptance, and null otherwise. The view is linked to this presenter only while Display runs,
 * and Dispose releases the view.
 */
using System;
using Microsoft.SqlServer.Management.Smo;

using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;

using RENDALOR.Configuration;
using RENDALOR.Common.Messaging;

using log4net;

namespace Workforce.Views.Presenters
{
    public class AdjustmentReasonPresenter: IDisposable
    {
        #region Member Variables
        private IAdjustmentReasonView m_view;
        private ITimeAttendanceAdjustmentManager m_adjustmentManager;
        private BaseCode m_reason;
        #endregion

        public AdjustmentReasonPresenter(IAdjustmentReasonView view, ITimeAttendanceAdjustmentManager adjustmentManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (adjustmentManager == null) throw new ArgumentNullException("adjustmentManager");
            m_view = view;
            m_adjustmentManager = adjustmentManager;
        }
        /// <summary>
        /// The shown code never assigns this, so Display returns whatever was last stored here,
        /// which may be left over from an earlier call.
        /// </summary>
        public BaseCode Reason
        {
            get { return m_reason; }
            set { m_reason = value; }
        }
        /// <summary>
        /// x and y go straight to the view's Display. A false result from the view yields null,
        /// whatever Reason holds.
        /// </summary>
        public BaseCode Display(int x, int y)
        {
            m_view.AttachPresenter(this);
            try
            {
                var reasonList = m_adjustmentManager.RetrieveReasons();
                // Added before the retrieved reasons, so the cancel entry always precedes them.
                m_view.AddAdjustmentCancel(TimeAttendanceAdjustment.CancelAdjustmentReason);
                foreach (var reason in reasonList)
                    m_view.AddAdjustmentReason(reason);
                if (m_view.Display(x, y))
                    return Reason;
                else
                    return null;
            }
            finally
            {
                // Runs in finally, so the view is detached even when RetrieveReasons or the view
                // throws.
                m_view.DetachPresenter();
            }
        }

        #region IDisposable
        public void Dispose()
        {
            m_view.Dispose();
        }
        #endregion
    }
}
