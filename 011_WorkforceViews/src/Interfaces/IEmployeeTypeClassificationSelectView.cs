using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the interface for selecting an employee type classification
    /// </summary>
    public interface IEmployeeTypeClassificationSelectView : IDisposable
    {
        /// <summary>
        /// Adds an employee type classification to the grid
        /// </summary>
        /// <param name="classification">employee type classifications</param>
        void AddClassification(EmployeeTypeClassification classification);
        void AttachPresenter(EmployeeTypeClassificationSelectPresenter presenter);
        void DetachPresenter();
        bool Display();
    }  

}
