/*
 * Dialog holding a denial reason; Display reports whether to proceed.
 */
using System;

namespace Workforce.Views.Interfaces
{
    public interface ILeaveRequestDenialView : IDisposable
    {
        string DenialReason { get; set; }

        bool Display();
    }
}
