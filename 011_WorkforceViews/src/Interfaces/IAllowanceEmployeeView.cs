using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the view to be used when displaying a list of employees to 
    /// perform a particualar task on.
    /// </summary>
    public interface IAllowanceEmployeeView : IDisposable
    {
        /// <summary>
        /// Adds an employee to the view.
        /// </summary>
        /// <param name="employee">The employee to add.</param>
        void AddEmployee(Employee employee);

        /// <summary>
        /// Attaches a presenter to the view.
        /// </summary>
        /// <param name="presenter">The presenter to attach.</param>
        void AttachPresenter(WageAdjustmentsPresenter presenter);

        /// <summary>
        /// Set the view description.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Removes the presenter from the view.
        /// </summary>
        void DetachPresenter();

        /// <summary>
        /// Gets or sets whether the work type column is visible or not.
        /// </summary>
        bool IsWorkTypeColumnVisible { get; set; }

        /// <summary>
        /// Sorts the grid control in the view.
        /// </summary>
        void SortGrid();

        /// <summary>
        /// Displays the view and returns the result of the display for the user.
        /// </summary>
        /// <returns>True if OK was clicked, otherwise false.</returns>
        bool Display();
    }
}
