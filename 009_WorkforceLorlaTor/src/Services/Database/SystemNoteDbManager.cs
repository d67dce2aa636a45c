using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The notes (warnings) that NoteEngine keeps for a group's week, in table SystemNote. A note's
    /// subject tells its kind: a roster detail (RosterDetailNote, with the conflicting detail, leave
    /// date and penalty), an employee (EmployeeNote), a site (RevenueNote) or an area (AreaNote). A
    /// note is actioned (dismissed) when it has an ActionedDate.
    /// </summary>
    public class SystemNoteDbManager : BaseDBManager, ISystemNoteManager
    {
        public static readonly string[] Columns = new string[] { "Id", "GroupId", "WeekendingDate", "CostType", "NoteType",
            "IsWarning", "NoteDate", "NoteText", "ActionedDate", "ActionedSecUserId", "RosterDetailId", "ConflictRosterDetailId",
            "ConflictLeaveDate", "PenaltyId", "EmployeeId", "SiteId", "AreaId", "TargetWageCostPct" };

        /// <summary>
        /// The notes with what their messages name: the roster detail's roster, date, employee and
        /// area, the conflicting detail's area, the penalty, the employee, the site or area, and the
        /// user who actioned the note.
        /// </summary>
        private static readonly string NoteSelect = "SELECT " + "SN".ColumnSelectList(Columns) + @",
                RD.RosterId AS RDRosterId, RD.RosterDetailDate AS RDRosterDetailDate, RD.EmployeeId AS RDEmployeeId,
                RE.FirstName AS REFirstName, RE.LastName AS RELastName, R.AreaId AS RAreaId, RA.Description AS RADescription,
                CR.AreaId AS CRAreaId, CA.Description AS CADescription, P.Description AS PDescription,
                NE.FirstName AS NEFirstName, NE.LastName AS NELastName, NA.Description AS NADescription, SU.UserName AS SUUserName
            FROM SystemNote SN
                LEFT JOIN RosterDetail RD ON RD.Id = SN.RosterDetailId
                LEFT JOIN Employee RE ON RE.Id = RD.EmployeeId
                LEFT JOIN Roster R ON R.Id = RD.RosterId
                LEFT JOIN Area RA ON RA.Id = R.AreaId
                LEFT JOIN RosterDetail CRD ON CRD.Id = SN.ConflictRosterDetailId
                LEFT JOIN Roster CR ON CR.Id = CRD.RosterId
                LEFT JOIN Area CA ON CA.Id = CR.AreaId
                LEFT JOIN Penalty P ON P.Id = SN.PenaltyId
                LEFT JOIN Employee NE ON NE.Id = SN.EmployeeId
                LEFT JOIN Area NA ON NA.Id = COALESCE(SN.SiteId, SN.AreaId)
                LEFT JOIN SecUser SU ON SU.Id = SN.ActionedSecUserId ";

        public SystemNoteDbManager()
        {
        }

        public SystemNoteDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads a note selected by NoteSelect, as the kind its subject tells.
        /// </summary>
        public static Note ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            Note note;
            if (!reader.IsDBNull(mapping["RosterDetailId"]))
            {
                var rosterDetailNote = new RosterDetailNote();
                RosterDetail detail = rosterDetailNote.RosterDetail;
                detail.Id = reader.ValueAs(mapping["RosterDetailId"], Guid.Empty);
                detail.RosterId = DBUtilities.ValueAsUniqueIdentifier(reader, "RDRosterId");
                detail.RosterDetailDate = DBUtilities.ValueAsDateTime(reader, "RDRosterDetailDate");
                detail.Employee = new Employee(DBUtilities.ValueAsUniqueIdentifier(reader, "RDEmployeeId"))
                {
                    FirstName = DBUtilities.ValueAsString(reader, "REFirstName"),
                    LastName = DBUtilities.ValueAsString(reader, "RELastName")
                };
                detail.Area = new Area(DBUtilities.ValueAsUniqueIdentifier(reader, "RAreaId"), DBUtilities.ValueAsString(reader, "RADescription"));
                rosterDetailNote.ConflictRosterDetail.Id = reader.ValueAs(mapping["ConflictRosterDetailId"], Guid.Empty);
                rosterDetailNote.ConflictRosterDetail.Area = new Area(DBUtilities.ValueAsUniqueIdentifier(reader, "CRAreaId"), DBUtilities.ValueAsString(reader, "CADescription"));
                rosterDetailNote.ConflictLeaveDate.CalendarDate = reader.ValueAs(mapping["ConflictLeaveDate"], DateTime.MinValue);
                rosterDetailNote.Penalty = new Penalty(reader.ValueAs(mapping["PenaltyId"], Guid.Empty), DBUtilities.ValueAsString(reader, "PDescription"));
                note = rosterDetailNote;
            }
            else if (!reader.IsDBNull(mapping["EmployeeId"]))
            {
                var employeeNote = new EmployeeNote();
                employeeNote.Employee.Id = reader.ValueAs(mapping["EmployeeId"], Guid.Empty);
                employeeNote.Employee.FirstName = DBUtilities.ValueAsString(reader, "NEFirstName");
                employeeNote.Employee.LastName = DBUtilities.ValueAsString(reader, "NELastName");
                note = employeeNote;
            }
            else if (!reader.IsDBNull(mapping["SiteId"]))
            {
                var revenueNote = new RevenueNote();
                revenueNote.Site.Id = reader.ValueAs(mapping["SiteId"], Guid.Empty);
                revenueNote.Site.Description = DBUtilities.ValueAsString(reader, "NADescription");
                note = revenueNote;
            }
            else
            {
                var areaNote = new AreaNote();
                areaNote.Area.Id = reader.ValueAs(mapping["AreaId"], Guid.Empty);
                areaNote.Area.Description = DBUtilities.ValueAsString(reader, "NADescription");
                areaNote.TargetWageCostPercentage = reader.ValueAs(mapping["TargetWageCostPct"], 0m);
                note = areaNote;
            }

            note.Id = reader.ValueAs(mapping["Id"], Guid.Empty);
            note.GroupId = reader.ValueAs(mapping["GroupId"], Guid.Empty);
            note.Weekending = reader.ValueAs(mapping["WeekendingDate"], DateTime.MinValue);
            note.CostType = reader.ValueAs(mapping["CostType"], CostType.Scheduled);
            note.NoteType = reader.ValueAs(mapping["NoteType"], NoteType.None);
            note.IsWarning = reader.ValueAs(mapping["IsWarning"], false);
            note.NoteDate = reader.ValueAs(mapping["NoteDate"], DateTime.MinValue);
            note.NoteText = reader.ValueAs(mapping["NoteText"], string.Empty);
            note.ActionedDate = reader.ValueAs(mapping["ActionedDate"], DateTime.MinValue);
            note.ActionedUser.Id = reader.ValueAs(mapping["ActionedSecUserId"], Guid.Empty);
            note.ActionedUser.UserName = DBUtilities.ValueAsString(reader, "SUUserName");
            return note;
        }

        private IEnumerable<Note> RetrieveNotes(string where, Action<DbCommand> parameters)
        {
            DatabaseOrdinalMapping mapping = null;
            return this.ReadList(NoteSelect + where + " ORDER BY SN.WeekendingDate, SN.NoteDate", parameters,
                reader => ReadCurrentRow(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, "SN", Columns))));
        }

        /// <summary>
        /// The group's warnings that nobody has actioned yet.
        /// </summary>
        public int CountUnactionedWarnings(Guid groupId)
        {
            return Convert.ToInt32(this.Scalar("SELECT COUNT(*) FROM SystemNote WHERE GroupId=@GroupId AND IsWarning=1 AND ActionedDate IS NULL",
                cmd => cmd.CreateParameter("@GroupId", DbType.Guid, groupId)), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Deletes the notes of the group's week and cost type that nobody has actioned.
        /// </summary>
        public void PurgeNonActionedRecord(Guid groupId, DateTime weekending, CostType costType)
        {
            this.Execute("DELETE FROM SystemNote WHERE GroupId=@GroupId AND WeekendingDate=@Weekending AND CostType=@CostType AND ActionedDate IS NULL", cmd =>
            {
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                cmd.CreateParameter("@CostType", DbType.Int32, costType);
            });
        }

        /// <summary>
        /// Deletes every note of the type in the group, actioned or not.
        /// </summary>
        public void PurgeNotes(Guid groupId, NoteType noteType)
        {
            this.Execute("DELETE FROM SystemNote WHERE GroupId=@GroupId AND NoteType=@NoteType", cmd =>
            {
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                cmd.CreateParameter("@NoteType", DbType.Int32, noteType);
            });
        }

        public void Create(Note note)
        {
            if (note.Id == Guid.Empty)
            {
                note.Id = Guid.NewGuid().ToComb();
            }

            var rosterDetailNote = note as RosterDetailNote;
            var employeeNote = note as EmployeeNote;
            var revenueNote = note as RevenueNote;
            var areaNote = note as AreaNote;
            this.Execute(@"INSERT INTO SystemNote (
                          Id, GroupId, WeekendingDate, CostType, NoteType, IsWarning, NoteDate, NoteText, ActionedDate, ActionedSecUserId,
                          RosterDetailId, ConflictRosterDetailId, ConflictLeaveDate, PenaltyId, EmployeeId, SiteId, AreaId, TargetWageCostPct
                      ) VALUES (
                          @Id, @GroupId, @Weekending, @CostType, @NoteType, @IsWarning, @NoteDate, @NoteText, @ActionedDate, @ActionedSecUserId,
                          @RosterDetailId, @ConflictRosterDetailId, @ConflictLeaveDate, @PenaltyId, @EmployeeId, @SiteId, @AreaId, @TargetWageCostPct
                      )", cmd =>
            {
                cmd.CreateParameter("@Id", DbType.Guid, note.Id);
                cmd.CreateParameter("@GroupId", DbType.Guid, note.GroupId);
                cmd.CreateParameter("@Weekending", DbType.Date, note.Weekending.Date);
                cmd.CreateParameter("@CostType", DbType.Int32, note.CostType);
                cmd.CreateParameter("@NoteType", DbType.Int32, note.NoteType);
                cmd.CreateParameter("@IsWarning", DbType.Boolean, note.IsWarning);
                cmd.CreateParameter("@NoteDate", DbType.DateTime, note.NoteDate.NullIfDefault());
                cmd.CreateParameter("@NoteText", DbType.String, note.NoteText);
                cmd.CreateParameter("@ActionedDate", DbType.DateTime, note.ActionedDate.NullIfDefault());
                cmd.CreateParameter("@ActionedSecUserId", DbType.Guid, note.ActionedUser == null ? null : note.ActionedUser.Id.NullIfDefault());
                cmd.CreateParameter("@RosterDetailId", DbType.Guid, rosterDetailNote == null ? (object)null : rosterDetailNote.RosterDetail.Id);
                cmd.CreateParameter("@ConflictRosterDetailId", DbType.Guid, rosterDetailNote == null ? null : rosterDetailNote.ConflictRosterDetail.Id.NullIfDefault());
                cmd.CreateParameter("@ConflictLeaveDate", DbType.Date, rosterDetailNote == null ? null : rosterDetailNote.ConflictLeaveDate.CalendarDate.NullIfDefault());
                cmd.CreateParameter("@PenaltyId", DbType.Guid, rosterDetailNote == null ? null : rosterDetailNote.Penalty.Id.NullIfDefault());
                cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeNote == null ? (object)null : employeeNote.Employee.Id);
                cmd.CreateParameter("@SiteId", DbType.Guid, revenueNote == null ? (object)null : revenueNote.Site.Id);
                cmd.CreateParameter("@AreaId", DbType.Guid, areaNote == null ? (object)null : areaNote.Area.Id);
                cmd.CreateParameter("@TargetWageCostPct", DbType.Decimal, areaNote == null ? (object)null : areaNote.TargetWageCostPercentage);
            });
        }

        /// <summary>
        /// The group's notes that nobody has actioned yet.
        /// </summary>
        public IEnumerable<Note> RetrieveList(Guid groupId)
        {
            return RetrieveNotes("WHERE SN.GroupId=@GroupId AND SN.ActionedDate IS NULL", cmd =>
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId));
        }

        /// <summary>
        /// The group's notes of the week: all, the actioned (dismissed) or the unactioned ones.
        /// </summary>
        public IEnumerable<Note> RetrieveList(Guid groupId, DateTime weekending, ActionedType actionedType)
        {
            string where = "WHERE SN.GroupId=@GroupId AND SN.WeekendingDate=@Weekending";
            if (actionedType == ActionedType.Dismissed)
            {
                where += " AND SN.ActionedDate IS NOT NULL";
            }
            else if (actionedType == ActionedType.UnActioned)
            {
                where += " AND SN.ActionedDate IS NULL";
            }

            return RetrieveNotes(where, cmd =>
            {
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
            });
        }

        public IEnumerable<Note> RetrieveList(Guid groupId, DateTime startDate, DateTime endDate, ActionedType actionedType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps the note's text and who actioned it when.
        /// </summary>
        public void Update(Guid id, Note note)
        {
            this.Execute("UPDATE SystemNote SET NoteText=@NoteText, ActionedDate=@ActionedDate, ActionedSecUserId=@ActionedSecUserId WHERE Id=@Id", cmd =>
            {
                cmd.CreateParameter("@Id", DbType.Guid, id);
                cmd.CreateParameter("@NoteText", DbType.String, note.NoteText);
                cmd.CreateParameter("@ActionedDate", DbType.DateTime, note.ActionedDate.NullIfDefault());
                cmd.CreateParameter("@ActionedSecUserId", DbType.Guid, note.ActionedUser == null ? null : note.ActionedUser.Id.NullIfDefault());
            });
        }

        public T Retrieve<T>(Guid noteId) where T : Note
        {
            throw new NotSupportedException();
        }
    }
}
