using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The payroll notes of a group's week (birthdays and the like that the payroll run collects),
    /// in table PayrollNote, in the order they were written.
    /// </summary>
    public class NoteDbManager : BaseDBManager, INoteManager
    {
        public NoteDbManager()
        {
        }

        public NoteDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public void CreatePayrollNote(DateTime weekending, Guid groupId, string note)
        {
            this.Execute("INSERT INTO PayrollNote (WeekendingDate, GroupId, Note) VALUES (@Weekending, @GroupId, @Note)", cmd =>
            {
                cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                cmd.CreateParameter("@Note", DbType.String, note);
            });
        }

        public void DeletePayrollNotes(DateTime weekending, Guid groupId)
        {
            this.Execute("DELETE FROM PayrollNote WHERE WeekendingDate=@Weekending AND GroupId=@GroupId", cmd =>
            {
                cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
            });
        }

        public Collection<string> RetrievePayrollNotes(DateTime weekending, Guid groupId)
        {
            return new Collection<string>(this.ReadList("SELECT Note FROM PayrollNote WHERE WeekendingDate=@Weekending AND GroupId=@GroupId ORDER BY Id", cmd =>
            {
                cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
            }, reader => reader.ValueAs(0, string.Empty)));
        }
    }
}
