#region using

using Workforce.Views.Presenters;
using Workforce.Views.EmployeeImporter;
#endregion

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the interface for employee import
    /// </summary>
    public interface IEmployeeImportView
    {
        void Display();
        void AttachPresenter(EmployeeImportPresenter presenter);
        void RemovePresenter();
        void AddEmployeeRecord(EmployeeImportRecord[] record);
        void Clear();
        void DisplayMessage(string text, string caption);
        void DisplayError(string text, string caption);
        /// <summary>
        /// Returns whether the data requires saving
        /// </summary>
        bool RequiresSave
        {
            get;
            set;
        }
    }         
}
