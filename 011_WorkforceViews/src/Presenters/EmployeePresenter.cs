/*
 * Edits a single employee's override-fingerprint flag, grace period minutes and card numbers. Edit
 * loads the employee by id, copies its values into the view and shows it. It saves through the
 * manager only when the view's Display returns true. Each Set, Add or Remove method changes both
 * the held employee and the view, and does nothing while no employee is loaded. The grace period
 * setters check their 0–10 range before that and throw even then.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class EmployeePresenter : IDisposable
    {
        private IEmployeeManager m_manager;
        private IEmployeeView m_view;
        /// <summary>
        /// Null until Edit (or Display) retrieves an employee, and it stays null when Retrieve
        /// returns null, which makes every setter a no-op.
        /// </summary>
        private Employee m_employee;

        public EmployeePresenter(IEmployeeManager manager,
              IEmployeeView view)
        {
            if (manager == null)
                throw new ArgumentException("Manager object cannot be null", "manager");
            if (view == null)
                throw new ArgumentException("View object cannot be null", "view");

            m_manager = manager;
            m_view = view;

            m_view.Presenter = this;
        }

        public Employee Employee
        {
            get { return m_employee; }
        }

        public IEmployeeView View
        {
            get { return m_view; }
        }
        /// <summary>
        /// Unlike Edit, it ignores the result of the view's Display and never saves.
        /// </summary>
        private void Display(Guid employeeId)
        {
            m_employee = m_manager.Retrieve(employeeId);
            if (m_employee != null)
            {
                SetView(m_employee);
                m_view.Display();
            }
        }

        public void CloseDisplay()
        {
            m_view.CloseDisplay();
        }

        private void SetView(Employee employee)
        {
            // Shows the name as "LastName, FirstName" using the current culture.
            m_view.EmployeeName = string.Format(CultureInfo.CurrentCulture, "{0}, {1}", employee.LastName, employee.FirstName);
            m_view.ORideFingerPrint = employee.OverrideFingerprint;
            // The grace period counts as enabled when its Id is not Guid.Empty.
            m_view.IsGracePeriodEnabled = employee.GracePeriod.Id != Guid.Empty;
            m_view.GracePeriodClockOffMinutes = employee.GracePeriod.ClockOff;
            m_view.GracePeriodClockOnMinutes = employee.GracePeriod.ClockOn;
            m_view.GracePeriodTotalBreakMinutes = employee.GracePeriod.TotalLength;

            foreach (var cardNumber in employee.Cards)
            {
                m_view.AddCardNumber(cardNumber);
            }
        }

        public void SetGracePeriodEnabled(bool isEnabled)
        {
            if (m_employee != null)
            {
                m_view.IsGracePeriodEnabled = isEnabled;
                
                // Enabling ties the grace period to this employee through the Employee reference
                // code and the employee's Id. Disabling marks it Unused with an empty reference.
                // Neither touches the minute values.
                if (isEnabled)
                {
                    m_employee.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Employee;
                    m_employee.GracePeriod.ReferenceId = m_employee.Id;
                }
                else
                {
                    m_employee.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Unused;
                    m_employee.GracePeriod.ReferenceId = Guid.Empty;
                }
            }
        }

        public void SetORideFingerprint(bool orFingerprint)
        {
            if (m_employee != null)
            {
                m_view.ORideFingerPrint = orFingerprint;
                m_employee.OverrideFingerprint = orFingerprint;
            }
        }
        public void SetGracePeriodClockOn(int value)
        {
            // Allows 0 to 10 inclusive, and the check runs before the null-employee test, so 11
            // throws even when no employee is loaded.
            if (value < 0 || value > 10)
                throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes");

            if (m_employee != null)
            {
                m_employee.GracePeriod.ClockOn = value;
                m_view.GracePeriodClockOnMinutes = value;
            }
        }

        public void SetGracePeriodClockOff(int value)
        {
            if (value < 0 || value > 10)
                throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes");

            if (m_employee != null)
            {
                m_employee.GracePeriod.ClockOff = value;
                m_view.GracePeriodClockOffMinutes = value;
            }
        }


        /// <summary>
        /// Total break minutes share the same 0–10 limit as clock-on and clock-off.
        /// </summary>
        public void SetGracePeriodTotalBreak(int value)
        {
            if (value < 0 || value > 10)
                throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes");

            if (m_employee != null)
            {
                m_employee.GracePeriod.TotalLength = value;
                m_view.GracePeriodTotalBreakMinutes = value;
            }
        }

        public void AddCard(string cardNumber)
        {
            if (m_employee != null)
            {
                // Numbers longer than 20 characters are rejected. Exactly 20 is accepted.
                if (cardNumber.Length > 20)
                {
                    throw new ArgumentException("Invalid Card Number");
                }

                // The group-wide check runs only when this employee does not already hold the
                // card. A card the employee already has skips it, and one held by someone else in
                // the same group throws.
                if (!m_manager.EmployeeCardExists(m_employee.Id, cardNumber))
                {
                    if (m_manager.EmployeeCardExists(cardNumber, m_employee.GroupId))
                    {
                        throw new ArgumentException("Card Number is already assigned to a different employee");
                    }
                }

                // string.Equals is ordinal and case-sensitive, so "ab12" and "AB12" count as
                // different cards. An exact duplicate is ignored without error.
                if (!m_employee.Cards.Any(o => o.Equals(cardNumber)))
                {
                    m_employee.Cards.Add(cardNumber);
                    m_view.AddCardNumber(cardNumber);
                }
            }
        }
        public void RemoveCard(string cardNumber)
        {
            if (m_employee != null)
            {
                // Removal is applied to the employee's cards and to the view without first
                // checking that the number is present.
                m_employee.Cards.Remove(cardNumber);
                m_view.RemoveCardNumber(cardNumber);
            }
        }



        public void Edit(Guid employeeId)
        {
            m_employee = m_manager.Retrieve(employeeId);
            if (m_employee != null)
            {
                SetView(m_employee);
                // Changes are saved only when the view's Display returns true. Otherwise they stay
                // in the held employee unsaved.
                if (m_view.Display())
                {
                    Save();
                }
            }
        }

        public void Save()
        {
            if (m_employee != null)
            {
                // Sends the whole employee, including edited cards and grace period, keyed by its
                // Id.
                m_manager.Update(m_employee.Id, m_employee);
            }
        }
        
        /// <summary>
        /// Disposes the view, so this presenter cannot be used again afterwards.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
