/*
 * Declares payroll notes keyed by a weekending date and group Guid: add one note, delete all notes
 * for that key, or list them as strings.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface INoteManager
    {
        void CreatePayrollNote(DateTime weekending, Guid groupId, string note);
        void DeletePayrollNotes(DateTime weekending, Guid groupId);
        Collection<string> RetrievePayrollNotes(DateTime weekending, Guid groupId);
    }
}
