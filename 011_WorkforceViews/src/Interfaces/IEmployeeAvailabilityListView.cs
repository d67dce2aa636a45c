using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the view to be used to display employee availability
    /// </summary>
    public interface IEmployeeAvailabilityListView : IDisposable
    {
        void AddRecord(EmployeeAvailabilityRecord record);
        void AttachPresenter(EmployeeAvailabilityListPresenter presenter);
        void BeginUpdate();
        void DeselectRecord(EmployeeAvailabilityRecord record);
        void EndUpdate();
        void Filter();
        void RemovePresenter();
        void SelectRecord(EmployeeAvailabilityRecord record);
        void SortGrid();
        bool Display();
        /// <summary>
        /// Turns all controls into read only mode
        /// </summary>
        void SetupStyles();

        /// <summary>
        /// Override the selection mode to allow CLTR key selection
        /// </summary>
        bool SingleSelectMode
        {
            get;
            set;
        }

        bool CanViewFinancials { get; set; }
    }
}
