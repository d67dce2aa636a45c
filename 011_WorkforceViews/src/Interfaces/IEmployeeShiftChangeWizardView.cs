/*
 * Declares a disposable wizard view that lists roster payroll details and shows original and
 * replacement pairs. A shift can be reset, and Display returns a bool.
 */
using System;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IEmployeeShiftChangeWizardView : IDisposable
    {
        void AttachPresenter(EmployeeShiftChangeWizardPresenter presenter);
        void RemovePresenter();
        void AddRosterDetail(PayrollDetail payrollDetail);
        /// <summary>
        /// A changed shift is passed as the original detail together with its replacement, so the
        /// view can show both.
        /// </summary>
        void AddChangedRosterDetail(PayrollDetail original, PayrollDetail replacement);
        void ResetShift(PayrollDetail shift);
        bool Display();
    }
}
