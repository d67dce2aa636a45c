using System;
using Workforce.LorlaTor.Core;
using System.Collections.Generic;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces 
{
    public interface IEmployeeTypeChangeWizardView : IDisposable
    {
        void AddEmployeeTypeClassification(EmployeeTypeClassification classification);
        void AddWageAward(WageAward wageAward, bool isSelected);
        void AddWorkingHours(WorkingHours workingHours, bool isSelected);
        void AddWorkType(WorkType workType, bool isSelected);
        void AttachPresenter(EmployeeTypeChangeWizardPresenter presenter);
        void ClearWorkingHours();
        void DisplayPage(Presenters.EmployeeTypeChangeWizard.EmployeeTypeChangeWizardPageType pageType);
        /// <summary>
        /// Gets/Sets whether the apply button is enabled
        /// </summary>
        bool IsApplyButtonEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether the next button is enabled
        /// </summary>
        bool IsNextButtonEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether the previous button is enabled
        /// </summary>
        bool IsPreviousButtonEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether the weekly salary panel is visible
        /// </summary>
        bool IsWeeklySalaryVisible
        {
            get;
            set;
        }
        void RemovePresenter();
        void SetEmployeeTypeMapping(EmployeeTypeClassification oldClassification, EmployeeTypeClassification newClassification);
        /// <summary>
        /// Gets/Sets the weekly salary amount
        /// </summary>
        decimal WeeklySalaryAmount
        {
            get;
            set;
        }
        bool Display();
        /// <summary>
        /// Displays a prompt for employee classificationt type
        /// </summary>
        /// <returns>selected employee type classification id</returns>
        Guid PromptForClassificationId(System.Collections.Generic.IEnumerable<EmployeeTypeClassification> list);
    }
}
