/*
 * Fills a payroll sundries view with the payroll activities of one roster and lets the user remove
 * sundry entries. Display stores the container, roster and day, attaches itself to the view, adds
 * the activities between BeginUpdate and EndUpdate, and then shows the view. In a finally block it
 * clears the container and roster and detaches from the view. While attached, the view can call
 * IsVisible, CanDelete and Delete, which use this stored state, and HasChanged reports whether any
 * deletion went through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;

namespace WorkforceManagement.Views.PayrollSundries
{
    using Workforce.LorlaTor.Services.PayrollEngine;
    using Workforce.Views.Interfaces;

    /// <summary>Presenter for displaying payroll sundries.</summary>
    public class PayrollSundriesPresenter : IDisposable
    {
        #region Private Members

        private IPayrollSundriesView m_view;
        private ICalendarManager m_calmanager;
        private IRosterDetailManager m_rosterDetailManager;
        private PayrollContainer m_container;
        private DayOfWeek m_dayOfWeek;
        private Roster m_roster;
        /// <summary>
        /// When true, IsVisible accepts every activity whatever its day.
        /// </summary>
        private bool displayAll;
        /// <summary>
        /// Only Delete sets this, and nothing resets it, so it stays true across later Display
        /// calls.
        /// </summary>
        private bool m_hasChanged;

        #endregion

        #region Constructors / Destructors

        /// <summary>Constructor.</summary>
        public PayrollSundriesPresenter(IPayrollSundriesView view, ICalendarManager calendarManager, IRosterDetailManager rosterDetailManager)
        {
            // Each dependency is checked before it is stored, and a null throws
            // ArgumentNullException naming that parameter.
            if (view == null) throw new ArgumentNullException("view");
                m_view = view;

            if (calendarManager == null) throw new ArgumentNullException("calendarManager");
                m_calmanager = calendarManager;

            if (rosterDetailManager == null) throw new ArgumentNullException("rosterDetailManager");
                m_rosterDetailManager = rosterDetailManager;
        }

        #endregion

        /// <summary>Gets or sets a value indicating whether or not to display all available sundries.</summary>
        public bool DisplayAll
        {
            get { return displayAll; }
            // The flag is stored before the view is asked to filter again, so the filter sees the
            // new value.
            set { displayAll = value; m_view.Filter(); }
        }

        private void DisplaySundries()
        {
            // For every employee and payroll date, this takes the rostered records that belong to
            // the current roster and keeps only their Sundry-classified payroll activities.
            var sundryActivities = from e in m_container.Employees
                                   from pd in e.PayrollDates
                                   let a = new { e = e, pd = pd }
                                   from rd in (from o in a.pd.RosteredRecords where (o.RosterId == m_roster.Id) select o)
                                   let a_1 = new { a = a, rd = rd }
                                   from pa in (from o in a_1.rd.Payroll where (o.Classification == PenaltyClassification.Sundry) select o)
                                   select (pa);

            foreach (var pa in sundryActivities)
            {
                m_view.AddPayrollSundry(pa);
            }

            // Leave records for the roster add all of their payroll activities with no
            // classification filter, so the list can show items that CanDelete rejects.
            var leaveActivities = from e in m_container.Employees
                                  from pd in e.PayrollDates
                                  let a = new { e = e, pd = pd }
                                  from rd in (from o in a.pd.LeaveRecords where (o.RosterId == m_roster.Id) select o)
                                  let a_1 = new {a = a, rd = rd}
                                  from pa in a_1.rd.Payroll
                                  select (pa);

            foreach (var pa in leaveActivities)
            {
                m_view.AddPayrollSundry(pa);
            }
        }

        /// <summary>Determines whether the specified payroll activity is to be displayed.</summary>
        public bool IsVisible(PayrollActivity payrollActivity)
        {
            // For example, with displayAll false and m_dayOfWeek Monday, an activity applicable
            // from a Tuesday is hidden.
            return displayAll || payrollActivity.ApplicableFrom.DayOfWeek == m_dayOfWeek;
        }

        private bool PromptForDeletion(PayrollActivity payrollActivity)
        {
            return m_view.DisplayPrompt(string.Format("Are you sure you wish to remove the {0} sundry?",
                                                       payrollActivity.Description), "Remove Sundry");
        }

        /// <summary>Deletes the specified payroll activity.</summary>
        public void Delete(PayrollActivity payrollActivity)
        {
            // A null activity, a declined prompt or a non-Sundry classification each leaves the
            // container, the manager, the view and m_hasChanged unchanged.
            if (payrollActivity != null)
                if (PromptForDeletion(payrollActivity))
                    if (payrollActivity.Classification == PenaltyClassification.Sundry)
                    {
                        // The sundry is removed from the in-memory container, then through the
                        // roster detail manager, and then from the view.
                        m_container.RemoveRosterSundry(payrollActivity.RosterDetailId, payrollActivity.PenaltyId);
                        m_rosterDetailManager.RemoveRosterSundry(payrollActivity.RosterDetailId, payrollActivity.PenaltyId);
                        m_view.Remove(payrollActivity);

                        // Ensure that employee information is updated as soon as the sundry is removed.
                        m_container.AddPayrollEmployee(payrollActivity.Employee.Id).HasChanged = true;

                        m_hasChanged = true;
                    } 
        }

        /// <summary>Determines whether or not the payroll activity given can be deleted.</summary>
        public bool CanDelete(PayrollActivity payrollActivity)
        {
            // This uses the same rule as the classification check in Delete, and a null activity
            // gives false.
            return payrollActivity != null ? payrollActivity.Classification == PenaltyClassification.Sundry : false;
        }

        /// <summary>Gets a value indicating whether the presenter has modified any existing payroll container entries.</summary>
        public bool HasChanged
        {
            get { return m_hasChanged; }
        }

        public void Display(PayrollContainer container, Roster roster, DayOfWeek dayOfWeek)
        {
            m_roster      = roster;
            m_container   = container;
            m_dayOfWeek   = dayOfWeek;

            // The presenter is attached before any rows are added, so the view can call back into
            // it while it loads and while it is shown.
            m_view.AttachPresenter(this);

            try
            {
                // The outer try makes sure the view is detached even if an update or Display
                // throws, and the inner try always pairs EndUpdate with BeginUpdate.
                m_view.BeginUpdate();

                try
                {
                    m_view.SetTitle(string.Format("Roster Sundries for '{0}'", m_roster.Description));
                    DisplaySundries();
                }
                finally
                {
                    m_view.EndUpdate();
                }

                m_view.Display();
            }
            finally
            {
                // Once these are cleared, DisplaySundries and Delete depend on another Display
                // call to supply them again.
                m_container = null;
                m_roster    = null;

                m_view.RemovePresenter();
            }
        }

        public void Dispose()
        {
            // Disposing the presenter also disposes the view it was given.
            m_view.Dispose();
        }
    }
}
