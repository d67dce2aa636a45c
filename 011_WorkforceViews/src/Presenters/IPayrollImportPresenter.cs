/*
 * Declares a disposable import presenter whose Display also has an overload that takes a file
 * name.
 */
using System;

namespace Workforce.Views.Presenters
{
    public interface IPayrollImportPresenter : IDisposable
    {
        bool Display();
        bool Display(String filename);
    }
}
