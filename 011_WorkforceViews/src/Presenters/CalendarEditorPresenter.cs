/*
 * Presents the working-hours calendars for editing and holds all changes until Save. Display loads
 * each base calendar's hierarchy into the view and turns on add, delete and edit according to
 * separate permissions. SetDescription, SetParent, NewCalendar and Remove check their permission
 * again, change the Calendar objects in memory and record them in a ModificationList, which keeps
 * the view's RequiresSave flag set. Save writes updates, creations and deletions inside one
 * transaction, and Cancel discards the pending changes.
 */
using System;
using System.Collections.Generic;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using Workforce.Views.Core;
using Workforce.LorlaTor.Core.Extensions;
using System.Transactions;
using RENDALOR.Database.Core;
using RENDALOR.Security;


namespace Workforce.Views.Presenters
{
    public class CalendarEditorPresenter:IDisposable
    {
        public CalendarEditorPresenter(
            ICalendarEditorView view,
            ICalendarManager calendarManager,
            SecurityManager securityManager)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            m_view = view;

            if (calendarManager == null)
                throw new ArgumentNullException("calendarManager");

            m_calendarManager = calendarManager;

            if (securityManager == null)
                throw new ArgumentNullException("securityManager");

            m_securityManager = securityManager;
        }

        private void AddCalendars()
        {
            // Each base calendar triggers one hierarchy call, so the view receives one tree per
            // base calendar.
            IEnumerable<Calendar> calendars = m_calendarManager.RetrieveBaseCalendarList();

            foreach (Calendar calendar in calendars)
            {
                m_view.AddCalendar(
                    m_calendarManager.RetrieveCalendarHierarchy(calendar.Id));
            }
        }

        public void Display()
        {
            // The presenter is attached only while Display runs, and RemovePresenter runs even if
            // the view throws.
            m_view.AttachPresenter(this);

            try
            {
                AddCalendars();

                // These flags only set what the view enables. Each method that changes a calendar
                // checks its permission again and throws AccessDeniedException if it is missing.
                m_view.IsAddEnabled = m_securityManager.HasAccessTo((int)Permissions.ConfigureWorkingHours);
                m_view.IsDeleteEnabled = m_securityManager.HasAccessTo((int)Permissions.DeleteWorkingHours);
                m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)Permissions.ModifyWorkingHours);

                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void SetDescription(
            Calendar calendar,
            string description)
        {
            if (!m_securityManager.HasAccessTo((int)Permissions.ModifyWorkingHours))
            {
                throw new AccessDeniedException("User does not have permissions to edit calendars");
            }

            // A null or empty description is ignored. Any other description is passed through
            // Left(50) before it is stored.
            if (!string.IsNullOrEmpty(description))
            {
                calendar.Description = description.Left(50);
                AddToUpdated(calendar);
            }
        }

        public void SetParent(
            Calendar calendar,
            Guid parent)
        {
            if (!m_securityManager.HasAccessTo((int)Permissions.ModifyWorkingHours))
            {
                throw new AccessDeniedException("User does not have permissions to edit calendars");
            }
            // The change stays in memory until Save writes it.
            calendar.SuperCalendarId = parent;
            AddToUpdated(calendar);
        }

        private void AddToUpdated(Calendar calendar)
        {
            // The OR keeps RequiresSave true once it is set, because Update returns false for a
            // calendar that is already pending insert.
            m_view.RequiresSave = m_updated.Update(calendar)||m_view.RequiresSave;
        }

        private void AddToInserted(Calendar calendar)
        {
            m_view.RequiresSave = m_updated.Insert(calendar) || m_view.RequiresSave;
        }

        public bool Remove(
            Calendar calendar)
        {
            if (!m_securityManager.HasAccessTo((int)Permissions.DeleteWorkingHours))
            {
                throw new AccessDeniedException("User does not have permissions to remove calendars");
            }

            if (m_view.DisplayPrompt(
                string.Format(
                    "Are you sure you wish to remove calendar [{0}]",
                    calendar.Description),
                "Please Choose..."))
            {
                Calendar completeCalendar = m_calendarManager.RetrieveCalendarHierarchy(
                    calendar.Id);
                
                // Only calendars with no linked employees are queued. True tells the caller that
                // the removal was accepted, even for a new calendar whose pending insert is simply
                // cancelled.
                if (!m_calendarManager.IsCalendarLinked(calendar))
                {
                    m_view.RequiresSave = m_updated.Remove(calendar) || m_view.RequiresSave;
                    return true;
                }
                else
                {
                    m_view.DisplayWarning(
                        string.Format("Employees are linked to this calendar {0}", calendar.Description),
                        "Remove Calendar");
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public Calendar NewCalendar(
            string description,
            Guid parentId)
        {
            if (!m_securityManager.HasAccessTo((int)Permissions.ConfigureWorkingHours))
            {
                throw new AccessDeniedException("User does not have permissions to add calendars");
            }

            // New ids are comb-format, so ModificationList.Remove accepts them and can cancel
            // their pending insert.
            Calendar newCalendar = new Calendar(Guid.NewGuid().ToComb(),description, parentId);
            AddToInserted(newCalendar);

            return newCalendar;
        }

        public void Cancel()
        {
            m_updated.Clear();
        }

        public void Save()
        {
            // All writes share one transaction. If any call throws, Complete is skipped, the scope
            // rolls back and the pending changes are kept for another attempt.
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                foreach (Calendar calendar in m_updated.UpdatedRecords)
                {
                    // Calendars with no description are skipped, both here and in the insert loop.
                    if (!string.IsNullOrEmpty(calendar.Description))
                    {
                        m_calendarManager.UpdateCalendar(
                            calendar.Id,
                            calendar);
                    }
                }

                foreach (Calendar calendar in m_updated.InsertedRecords)
                {
                    if (!string.IsNullOrEmpty(calendar.Description))
                    {
                        m_calendarManager.CreateCalendar(
                            calendar);
                    }
                }

                foreach (Calendar calendar in m_updated.RemovedRecords)
                {
                    // Deletions run last, after the updates and creations.
                    if (calendar.Id != Guid.Empty)
                       m_calendarManager.DeleteCalendar(calendar.Id);
                }

                m_updated.Clear();
                scope.Complete();
            }

            // Reached only when the transaction scope is left without an exception.
            m_view.RequiresSave = false;
        }

        public void Dispose()
        {
            m_view.Dispose();
        }


        private ICalendarEditorView m_view;
        private ICalendarManager m_calendarManager;
        private SecurityManager m_securityManager;
        /// <summary>
        /// Holds inserts, updates and removals since the last Save or Cancel.
        /// </summary>
        private ModificationList<Calendar> m_updated = new ModificationList<Calendar>();
    }
}
