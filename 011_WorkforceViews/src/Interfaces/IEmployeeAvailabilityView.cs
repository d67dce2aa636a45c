using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core;
namespace Workforce.Views.Interfaces
{

    public interface IEmployeeAvailabilityView : IDisposable
    {
        bool IsEditEnabled
        {
            get;
            set;
        }
        void AttachPresenter(EmployeeAvailabilityPresenter presenter);
        void RemovePresenter();
        bool Display(Employee employee);
        bool Changed
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the roster start time for the selected employee
        /// </summary>
        DateTime AreaStartTime
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the roster end time for the selected employee
        /// </summary>
        DateTime AreaEndTime
        {
            get;
            set;
        }
    }

}
