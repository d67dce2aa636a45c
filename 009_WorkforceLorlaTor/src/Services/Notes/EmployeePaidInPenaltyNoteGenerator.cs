using System;
using System.Collections.Generic;
using System.Linq;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Notes
{
    /// <summary>
    /// Warns for every penalty paid on an employee's rostered shift: one note per shift and
    /// penalty.
    /// </summary>
    public class EmployeePaidInPenaltyNoteGenerator : INoteGenerator
    {
        public IEnumerable<Note> GenerateNotes(PayrollContainer container)
        {
            List<Note> notes = new List<Note>();

            foreach (PayrollEmployee employee in container.Employees.Where(o => o.Employee != null))
            {
                foreach (PayrollDate date in employee.PayrollDates)
                {
                    foreach (PayrollDetail detail in date.RosteredRecords)
                    {
                        var penalties = detail.Payroll
                            .Where(o => o.PenaltyId != Guid.Empty)
                            .GroupBy(o => o.PenaltyId);

                        foreach (var penalty in penalties)
                        {
                            RosterDetailNote note = RosterDetailNoteGenerator.NewNote(container, NoteType.PenaltyPaid, employee, detail);
                            note.Penalty = new Penalty(penalty.Key, penalty.First().Description);
                            notes.Add(note);
                        }
                    }
                }
            }

            return notes;
        }
    }
}
