/*
 * Declares a write-only store that creates PayImport records under a settable ApplicationId.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPayImportManager
    {
        int ApplicationId { get; set; }
        void Create(PayImport record);
    }
}
