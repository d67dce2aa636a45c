/*
 * Loads one day type into a leave editor view, takes the user's edits back through the setters and
 * saves them through the day type manager. Display must run first: it picks the object being
 * edited, fills the view, and keeps the presenter attached only while the view is displayed. Each
 * setter writes to that object and flags HasChanges. Save creates or updates depending on whether
 * the object has an Id. On failure it shows either a duplicate-description message or the
 * exception text.
 */
using System;
using System.Linq;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class LeaveEditorPresenter : IDisposable
    {
        /// <summary>
        /// The object being edited and later passed to Create or Update; it stays null until
        /// Display runs, and every setter dereferences it.
        /// </summary>
        private DayType m_dayType;
        private ILeaveEditorView m_view;
        private IDayTypeManager m_manager;

        public LeaveEditorPresenter(ILeaveEditorView view, IDayTypeManager manager)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (manager == null) throw new ArgumentNullException("manager");
            
            m_view          = view;
            m_manager       = manager;
        }

        public void SetDescription(string description)
        {
            m_dayType.Description = description;
            m_view.HasChanges = true;
        }

        public void SetPaidLeave(bool isPaidLeave)
        {
            m_dayType.IsLeavePaid = isPaidLeave;
            m_view.HasChanges = true;
        }

        public void SetIsKioskLeaveRequest(bool isKioskLeaveRequest)
        {
            m_dayType.IsKioskLeaveRequest = isKioskLeaveRequest;
            m_view.HasChanges = true;
        }

        public void SetIsLiability(bool isLiability)
        {
            m_dayType.IsLiability = isLiability;
            m_view.HasChanges = true;
        }

        public void SetLiabilityYears(int years)
        {
            m_dayType.ShowLiabilityAfterYears = years;
            m_view.HasChanges = true;
        }

        public void SetActive(bool isActive)
        {
            m_dayType.Active = isActive;
            m_view.HasChanges = true;
        }

        public void Display(DayType dayType)
        {
            m_view.AttachPresenter(this);
            try
            {
                if (dayType == null)
                    m_dayType = new DayType();
                else
                    m_dayType = dayType;

                // An Id of 0 marks an item not yet saved, so the view gets defaults (empty
                // description, unpaid, active) instead of the object's values;
                // ShowLiabilityAfterYears is not set on this path.
                if (m_dayType.Id == 0)
                {
                    m_view.Description = string.Empty;
                    m_view.IsPaidLeave = false;
                    m_view.IsKioskLeaveRequest = false;
                    m_view.IsActive = true;
                    m_view.IsLiability = false;
                }
                else
                {
                    m_view.Description = m_dayType.Description;
                    m_view.IsPaidLeave = m_dayType.IsLeavePaid;
                    m_view.IsActive = m_dayType.Active;
                    m_view.IsKioskLeaveRequest = m_dayType.IsKioskLeaveRequest;
                    m_view.ShowLiabilityAfterYears = m_dayType.ShowLiabilityAfterYears;
                    m_view.IsLiability = m_dayType.IsLiability;
                }

                // Cleared after the fields are loaded so the view opens with no pending edits.
                m_view.HasChanges = false;

                m_view.Display();
            }
            finally
            {
                // Detaching in finally releases the presenter even if filling or displaying the
                // view throws.
                m_view.DetachPresenter();
            }
        }

        public bool Save()
        {
            try
            {
                if (m_dayType.Id == 0)
                    m_manager.Create(m_dayType);
                else
                    m_manager.Update(m_dayType.Id, m_dayType);
                m_view.HasChanges = false;
                return true;
            }
            catch (Exception ex)
            {
                // Another day type whose description matches case-insensitively, e.g. an existing
                // "Annual" against an entered "annual", selects the duplicate message; the item's
                // own Id is excluded so it never matches itself.
                bool duplicate = m_manager.RetrieveList().Any(o => o.Id != m_dayType.Id && string.Equals(o.Description, m_dayType.Description, StringComparison.OrdinalIgnoreCase));
                m_view.DisplayMessage(duplicate ? "Day type with the entered description already exists in the database.\r\nPlease create a unique description for the day type." : ex.Message, "Update Failed", System.Windows.Forms.MessageBoxIcon.Exclamation);
                return false;
            }
        }

        /// <summary>Keep things tidy</summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    } // LeaveEditorPresenter
}
