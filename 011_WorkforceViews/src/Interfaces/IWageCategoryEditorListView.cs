/*
 * Declares the view contract for listing wage categories: a WageCategoryEditorListPresenter
 * attaches itself, adds each WageRate with its derivation text and employee count, and updates or
 * filters the list.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Presenters;

    public interface IWageCategoryEditorListView : IDisposable
    {
        bool IsAddEnabled { get; set; }
        bool IsEditEnabled { get; set; }
        bool IsRemoveEnabled { get; set; }
        /// <summary>
        /// The derivation method arrives as preformatted text, and the employee count is supplied
        /// by the caller, not computed by the view.
        /// </summary>
        void AddWageCategory(WageRate wageCategory, string derivationMethod, int employeeCount);
        void AttachPresenter(WageCategoryEditorListPresenter presenter);
        void BeginUpdate();
        void Clear();
        void EndUpdate();
        void Filter();
        void RemovePresenter();
        void UpdateWageCategory(WageRate wageCategory);
        bool Display();
    }
}
