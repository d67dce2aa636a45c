/*
 * Base contract for the payroll export views: disposable, with a Display method that returns bool.
 */
using System;
namespace Workforce.Views.Interfaces
{
    public interface IPayrollExportView : IDisposable
    {
        bool Display();
    }
}
