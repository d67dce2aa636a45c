/*
 * Declares the view contract for creating a wage category. A WageCategoryCreatePresenter attaches
 * itself, fills wage categories, classifications and work types, and later reads the chosen base
 * wage rate, derivation method, junior classification and work type. ValidateForm gives a boolean
 * check before the presenter proceeds.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWageCategoryCreateView : IDisposable
    {
        void AddWageCategory(WageRate wageRate);
        void AddWageClassification(WageClassification wageClassification);
        void AddWorkType(WorkType workType, bool isSelected);
        void AttachPresenter(WageCategoryCreatePresenter presenter);
        WageRate BaseWageRate { get; }
        void ClearClassifications();
        void ClearWageCategory();
        void ClearWorkType();
        /// <summary>
        /// DerivationMethod, BaseWageRate, JuniorWageClassification and WorkType are get-only here,
        /// so the form's choices flow only from the view to the presenter.
        /// </summary>
        WageRateDerivationMethod DerivationMethod { get; }
        string Description { get; set; }
        bool EnableWageCategory { get; set; }
        bool EnableWageClassification { get; set; }
        WageClassification JuniorWageClassification { get; }
        void SetWorkType(WorkType workType);
        bool ValidateForm();
        WorkType WorkType { get; }
        bool Display();
    }
}
