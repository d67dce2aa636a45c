/*
 * Produces Note objects from a PayrollContainer, the type IRosterCalculator's calculations return.
 */
using System.Collections.Generic;

using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Notes
{
    public interface INoteGenerator
    {
        IEnumerable<Note> GenerateNotes(PayrollContainer container);
    }
}
