/*
 * Disposable list contract for PayrollActivity entries. Activities are added one at a time and
 * removed by object, Filter takes no criteria, and DisplayPrompt returns a yes/no bool.
 */
using System;
using Workforce.LorlaTor.Core;
using WorkforceManagement.Views.PayrollSundries;

namespace Workforce.Views.Interfaces
{
    public interface IPayrollSundriesView : IDisposable
    {
        void AddPayrollSundry(PayrollActivity sundry);
        void AttachPresenter(PayrollSundriesPresenter presenter);
        void BeginUpdate();
        void Clear();
        bool DisplayPrompt(string caption, string title);
        void EndUpdate();
        void Filter();
        void Remove(PayrollActivity activity);
        void RemovePresenter();
        void SetTitle(string description);
        bool Display();
    }
}
