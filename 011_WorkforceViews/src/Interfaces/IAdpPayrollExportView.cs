using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// The view for the ADP Payroll Export.
    /// </summary>
    public interface IAdpPayrollExportView : IPayrollExportView
    {
        #region Public Void Methods

        /// <summary>
        /// Attach the presenter to the view.
        /// </summary>
        /// <param name="presenter">The presenter to attach.</param>
        new void AttachPresenter(AdpPayrollExportPresenter presenter);

        /// <summary>
        /// Remove the presenter from the view.
        /// </summary>
        void RemovePresenter();

        /// <summary>
        /// Add a weekly status to the view.
        /// </summary>
        /// <param name="weeklyStatus">The weekly status to add.</param>
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);

        /// <summary>
        /// Clear the pay cycles within the view.
        /// </summary>
        void ClearPayCycles();

        /// <summary>
        /// Clear the pay periods within the view.
        /// </summary>
        void ClearPayPeriods();

        /// <summary>
        /// Display a prompt with Yes/No options to the user.
        /// </summary>
        /// <param name="text">The text for question to the user within the prompt.</param>
        /// <param name="caption">The caption of the prompt.</param>
        /// <returns>True if Yes was selected, or false if No was selected.</returns>
        bool DisplayPrompt(string text, string caption);

        /// <summary>
        /// Display a warning to the user with an Ok option.
        /// </summary>
        /// <param name="text">The text for warning to the user within the prompt.</param>
        /// <param name="caption">The caption of the warning prompt.</param>
        void DisplayWarning(string text, string caption);

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the filename to export the pay details to.
        /// </summary>
        string ExportFileName { get; set; }

        /// <summary>
        /// Used to set the import processed payroll flag
        /// </summary>
        /// <param name="isChecked"></param>
        void SetIsProcessedPayrollDisplayed(bool isChecked);

        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);

        #endregion
    }
}
