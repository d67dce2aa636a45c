using System;
using System.Collections.Generic;
using System.Linq;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Notes
{
    /// <summary>
    /// Warns when a rostered employee's scheduled hours for the week are over or under their
    /// preferred hours.
    /// </summary>
    public class EmployeeNoteGenerator : INoteGenerator
    {
        public IEnumerable<Note> GenerateNotes(PayrollContainer container)
        {
            List<Note> notes = new List<Note>();

            foreach (PayrollEmployee employee in container.Employees.Where(o => o.Employee != null && o.Employee.PreferredHours > 0))
            {
                if (!employee.IsRostered(container.WeekendingDate))
                    continue;

                decimal scheduled = employee.ScheduledHours(container.WeekendingDate);
                decimal preferred = (decimal)employee.Employee.PreferredHours;
                if (scheduled == preferred)
                    continue;

                EmployeeNote note = new EmployeeNote();
                note.NoteType = scheduled > preferred ? NoteType.OverPreferredHours : NoteType.UnderPreferredHours;
                note.IsWarning = true;
                note.NoteDate = DateTime.Now;
                note.Weekending = container.WeekendingDate;
                note.GroupId = container.GroupId;
                note.CostType = container.CostType;
                note.Employee = new SimpleEmployee(employee.Employee);
                notes.Add(note);
            }

            return notes;
        }
    }
}
