/*
 * Declares a payroll export presenter contract that its owner must dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

using Workforce.LorlaTor.Services.PayrollInterfaces;

namespace Workforce.Views.Presenters
{
    public interface IPayrollExportPresenter : IDisposable
    {
        bool Display();
        /// <summary>
        /// Messages is passed by ref, so the implementation may replace the caller's collection,
        /// not only add to it.
        /// </summary>
        bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages);
        string GenerateFileName(DateTime weekending, ExportType exportType);
        string Filename { get; set; }
    }
}
