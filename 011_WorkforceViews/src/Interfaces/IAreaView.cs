using System;
using Select.Presentation;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// The view for displaying an area.
    /// </summary>
    public interface IAreaView : IDisposable
    {
        /// <summary>
        /// Gets or sets whether editing is available.
        /// </summary>
        bool IsEditEnabled { get; set; }

        /// <summary>
        /// Gets or sets the description of the area to be entered.
        /// </summary>
        string AreaDescription { get; set; }

        /// <summary>
        /// Display the area for the user.
        /// </summary>
        /// <returns>True if the user chose OK, otherwise false.</returns>
        bool Display();

        int GracePeriodClockOffMinutes { get; set; }
        int GracePeriodClockOnMinutes { get; set; }
        int GracePeriodTotalBreakMinutes { get; set; }
        int GracePeriodStartIncrement { get; set; }
        int GracePeriodEndIncrement { get; set; }
        int GracePeriodBreakLengthIncrement { get; set; }
        bool IsGracePeriodEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the view is modal.
        /// </summary>
        bool IsModal { get; set; }

        /// <summary>
        /// Gets or sets the presenter attached to the view.
        /// </summary>
        AreaPresenter Presenter { get; set; }

        /// <summary>
        /// Gets or sets the title of the view
        /// </summary>
        string Title { get; set; }
    }
}
