/*
 * Presents audit records. Display attaches itself to the view, loads the interface types from the
 * audit manager into it and shows it, then detaches in a finally block, so it detaches even if
 * loading or showing throws. While attached, the view calls SetAuditLogs with a type id to fetch
 * records and PurgeRecords to delete them through the manager.
 */
using System;

using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class AuditHubPresenter : IDisposable 

    {
        public AuditHubPresenter( IAuditHubView view, IAuditManager aMgr)
        {
            if (view == null)
            {
                throw new ArgumentNullException("Invalid view");
            }
            if (aMgr == null)
            {
                throw new ArgumentNullException("Invalid audit manager");
            }

            m_view = view;
            m_auditManager = aMgr;
        }

        /// <summary>
        /// Passed to the audit manager with every record request made by SetAuditLogs.
        /// </summary>
        public bool Filtered
        {
            get { return m_filtered; }
            set { m_filtered = value; }
        }

        public void Display()
        {
            m_view.AttachPresenter(this);           
            try
            {

                SetupView();  

                m_view.Display();
            }
            finally
            {
                m_view.DetachPresenter();
            }

        }

        private void SetupView()
        {
            Collection<InterfaceType> colType = m_auditManager.RetrieveInterfaceType();
            m_view.AddTypes(colType);
        }

        /// <summary>
        /// Reads m_filtered at call time, so set Filtered before asking for records; the manager's
        /// list goes straight to the view.
        /// </summary>
        public void SetAuditLogs(int id)
        {
            m_view.AddAuditLog(m_auditManager.RetrieveList(id, m_filtered));

            
        }

        public void PurgeRecords()
        {
            m_auditManager.Purge();
        }


        /// <summary>
        /// Disposing the presenter disposes the view it was given.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        } 

        private IAuditHubView m_view;
        private IAuditManager m_auditManager;

        private bool m_filtered;
    }
}
