using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the view to be used for displaying an adjustment and it's reason.
    /// </summary>
    public interface IAllowanceDeductionView : IDisposable
    {
        /// <summary>
        /// Gets or sets the allowance/deduction amount.
        /// </summary>
        decimal Amount { get; set; }

        /// <summary>
        /// Attaches the presenter to the view.
        /// </summary>
        /// <param name="presenter"></param>
        void AttachPresenter(WageAdjustmentsPresenter presenter);

        /// <summary>
        /// Gets or sets the allowance/deduction description.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Removes the presenter from the view.
        /// </summary>
        void DetachPresenter();

        /// <summary>
        /// Displays the view and returns the result of the display for the user.
        /// </summary>
        /// <returns>True if OK was clicked, otherwise false.</returns>
        bool Display();

        /// <summary>
        /// Gets or sets the view caption.
        /// </summary>
        string Caption { get; set; }
    }
}
