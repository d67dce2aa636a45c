using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the interface for the employee view
    /// </summary>
    public interface IEmployeeView : IDisposable
    {
        /// <summary>
        /// Gets/Sets whether the add option is enabled
        /// </summary>
        bool IsAddEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether the delete option is enabled
        /// </summary>
        bool IsDeleteEnabled
        {
            get;
            set;
        }
        void AddCardNumber(string cardNumber);
        /// <summary>
        /// Displays the employee view
        /// </summary>
        /// <returns>TRUE on acceptance else FALSE</returns>
        bool Display();       
        /// <summary>
        /// Gets/Sets the employee name
        /// </summary>
        string EmployeeName
        {
            get;
            set;
        }      
        int GracePeriodClockOffMinutes
        {
            get;
            set;
        }
        int GracePeriodClockOnMinutes
        {
            get;
            set;
        }
        int GracePeriodTotalBreakMinutes
        {
            get;
            set;
        }
        bool ORideFingerPrint
        {
            get;
            set;
        }
        bool IsGracePeriodEnabled
        {
            get;
            set;
        }
        void RemoveCardNumber(string cardNumber);
        EmployeePresenter Presenter
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the modal property
        /// </summary>
        bool IsModal
        {
            get;
            set;
        }
        /// <summary>
        /// Closes the display
        /// </summary>
        void CloseDisplay();
    }

}
