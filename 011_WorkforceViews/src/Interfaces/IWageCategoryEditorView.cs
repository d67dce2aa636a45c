/*
 * Declares the view contract for editing one wage category. A WageCategoryEditorPresenter attaches
 * itself, sets the description, derivation method, open age and rate loading, adds wage awards
 * with their selection, and adds, updates or removes classifications, each with an employee count
 * and rate. The Is...Visible and Is...Enabled flags decide which parts of the form show or accept
 * edits, and RequiresSave records whether there is unsaved work.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Presenters;

    public interface IWageCategoryEditorView : IDisposable
    {
        bool IsAddEnabled { get; set; }
        bool IsEditEnabled { get; set; }
        bool IsRemoveEnabled { get; set; }
        /// <summary>
        /// AddClassification and UpdateClassification take the same three arguments, so the caller
        /// supplies the count and rate again on every update.
        /// </summary>
        void AddClassification(WageClassification classification, int employeeCount, decimal rate);
        void AddWageAward(WageAward wageAward, bool isSelected);
        void AttachPresenter(WageCategoryEditorPresenter presenter);
        void BeginUpdate();
        void Clear();
        void ClearClassifications();
        WageRateDerivationMethod DerivationMethod { get; set; }
        string Description { get; set; }
        void EditSelected();
        void EndUpdate();
        void HideClassifications();
        bool IsClassificationEditingEnabled { get; set; }
        bool IsEmployeeCountVisible { get; set; }
        bool IsOpenAgeVisible { get; set; }
        bool IsRateLoadingPercentageVisible { get; set; }
        /// <summary>
        /// A settable flag beside RateLoadingPercentage and IsRateLoadingPercentageVisible; the
        /// contract leaves any link between them to the caller.
        /// </summary>
        bool IsRatePercentageBased { get; set; }
        bool IsWageAwardEditingEnabled { get; set; }
        string LongDescription { get; set; }
        int OpenAge { get; set; }
        decimal RateLoadingPercentage { get; set; }
        void RemoveClassification(WageClassification classification);
        bool RequiresSave { get; set; }
        void UpdateClassification(WageClassification classification, int employeeCount, decimal rate);
        /// <summary>
        /// Get-only, so the chosen award is read back but set only through AddWageAward's
        /// isSelected argument.
        /// </summary>
        WageAward WageAward { get; }
        bool Display();
    }
}
