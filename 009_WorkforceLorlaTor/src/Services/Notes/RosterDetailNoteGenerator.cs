using System;
using System.Collections.Generic;
using System.Linq;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Notes
{
    /// <summary>
    /// Warns when an employee is scheduled where they are not available: shifts of one day that
    /// overlap in different areas (RosterOverlap), and shifts on a day of leave (LeaveOverlap).
    /// </summary>
    public class RosterDetailNoteGenerator : INoteGenerator
    {
        public IEnumerable<Note> GenerateNotes(PayrollContainer container)
        {
            List<Note> notes = new List<Note>();

            foreach (PayrollEmployee employee in container.Employees.Where(o => o.Employee != null))
            {
                foreach (PayrollDate date in employee.PayrollDates)
                {
                    List<PayrollDetail> shifts = date.RosteredRecords.OrderBy(o => o.StartTime).ToList();

                    for (int i = 0; i < shifts.Count; i++)
                    {
                        for (int j = i + 1; j < shifts.Count; j++)
                        {
                            PayrollDetail first = shifts[i];
                            PayrollDetail second = shifts[j];
                            if (first.Area != null && second.Area != null && first.Area.Id != second.Area.Id
                                && first.StartTime < second.EndTime && second.StartTime < first.EndTime)
                            {
                                RosterDetailNote note = NewNote(container, NoteType.RosterOverlap, employee, first);
                                note.ConflictRosterDetail = NewRosterDetail(employee, second);
                                notes.Add(note);
                            }
                        }
                    }

                    if (shifts.Any() && date.LeaveDayType != null && date.LeaveDayType.IsLeave)
                    {
                        RosterDetailNote note = NewNote(container, NoteType.LeaveOverlap, employee, shifts[0]);
                        note.ConflictLeaveDate.CalendarDate = date.CalendarDate;
                        notes.Add(note);
                    }
                }
            }

            return notes;
        }

        /// <summary>
        /// A warning note of the container's week about an employee's shift.
        /// </summary>
        internal static RosterDetailNote NewNote(PayrollContainer container, NoteType noteType, PayrollEmployee employee, PayrollDetail detail)
        {
            RosterDetailNote note = new RosterDetailNote();
            note.NoteType = noteType;
            note.IsWarning = true;
            note.NoteDate = DateTime.Now;
            note.Weekending = container.WeekendingDate;
            note.GroupId = container.GroupId;
            note.CostType = container.CostType;
            note.RosterDetail = NewRosterDetail(employee, detail);
            return note;
        }

        private static RosterDetail NewRosterDetail(PayrollEmployee employee, PayrollDetail detail)
        {
            RosterDetail rosterDetail = new RosterDetail();
            rosterDetail.Id = detail.RosterDetailId;
            rosterDetail.RosterId = detail.RosterId;
            rosterDetail.RosterDetailDate = detail.RosterDetailDate;
            rosterDetail.Employee = employee.Employee;
            rosterDetail.Area = new Area(detail.Area);
            return rosterDetail;
        }
    }
}
