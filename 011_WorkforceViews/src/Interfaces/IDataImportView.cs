/*
 * Declares a disposable data-import view with a file name, record type and code selectors, and an
 * unsaved-changes flag. It has message and error dialogs, update bracketing, and an employee
 * import grid that is set up and then filled one record at a time.
 */
using System;
using Workforce.LorlaTor.Services.Imports.Employees;
using Workforce.LorlaTor.Services.Imports;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IDataImportView : IDisposable
    {
        void Display();
        void AttachPresenter(DataImportPresenter presenter);
        void RemovePresenter();
        void BeginUpdate();
        void EndUpdate();
        void DisplayMessage(string text, string caption);
        void DisplayError(string text, string caption);
        /// <summary>
        /// Data displayed requires saving
        /// </summary>
        bool RequiresSave
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the filename to be imported
        /// </summary>
        string Filename
        {
            get;
            set;
        }
        /// <summary>
        /// LoadControls takes no data, so whatever it fills must come from state the view already
        /// holds or from its attached presenter.
        /// </summary>
        void LoadControls();
        /// <summary>
        /// RecordType and Code both use enum types from the imports namespace, and both can be read
        /// and written.
        /// </summary>
        GenericImportRecordType RecordType
        {
            get;
            set;
        }
        /// <summary>
        /// InitialiseEmployeeImportGrid comes before AddEmployeeImportRecord in this interface,
        /// matching the need to set up the grid before rows are added.
        /// </summary>
        void InitialiseEmployeeImportGrid();
        void AddEmployeeImportRecord(EmployeeImportRecord record);
        /// <summary>
        /// GEts/Sets the imported code
        /// </summary>
        GenericImportTypeCode Code
        {
            get;
            set;
        }
    }
}
