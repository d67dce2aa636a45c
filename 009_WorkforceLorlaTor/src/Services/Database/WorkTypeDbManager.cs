using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Work types in table WorkType, with the aliased columns and reader that other managers use
    /// when they join WorkType. The program only reads work types.
    /// </summary>
    public class WorkTypeDbManager : BaseDBManager, IWorkTypeManager
    {
        /// <summary>
        /// The WorkType columns under names that stay apart from the joined table's own columns;
        /// read back with ReadCurrentDBWorkType.
        /// </summary>
        public static readonly string WorkTypeColumns =
            @"WorkType.Id AS WorkTypeID, WorkType.Code AS WorkTypeCode, WorkType.Description AS WorkTypeDescription, " +
            @"WorkType.RequiresStandardWorkingWeek AS WorkTypeRequiresStandardWorkingWeek, " +
            @"WorkType.IsElegibleForPublicHolidayLeave AS WorkTypeIsElegibleForPublicHolidayLeave, " +
            @"WorkType.IsElegibleForPublicHolidayDayOffOwing AS WorkTypeIsElegibleForPublicHolidayDayOffOwing";

        public WorkTypeDbManager()
        {
        }

        public WorkTypeDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public static WorkType ReadCurrentDBWorkType(DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            return new WorkType
            {
                Id = DBUtilities.ValueAsInt(reader, "WorkTypeID"),
                Code = DBUtilities.ValueAsString(reader, "WorkTypeCode"),
                Description = DBUtilities.ValueAsString(reader, "WorkTypeDescription"),
                RequiresStandardWorkingWeek = DBUtilities.ValueAsBoolean(reader, "WorkTypeRequiresStandardWorkingWeek"),
                IsElegibleForPublicHolidayLeave = DBUtilities.ValueAsBoolean(reader, "WorkTypeIsElegibleForPublicHolidayLeave"),
                IsElegibleForPublicHolidayDayOffOwing = DBUtilities.ValueAsBoolean(reader, "WorkTypeIsElegibleForPublicHolidayDayOffOwing")
            };
        }

        public void Create(WorkType workType)
        {
            throw new NotSupportedException();
        }

        public void Delete(int workTypeId)
        {
            throw new NotSupportedException();
        }

        public WorkType Retrieve(int id)
        {
            return this.ReadFirst("SELECT " + WorkTypeColumns + " FROM WorkType WHERE Id=@Id",
                command => command.CreateParameter("@Id", DbType.Int32, id), ReadCurrentDBWorkType);
        }

        public Collection<WorkType> RetrieveList()
        {
            return new Collection<WorkType>(this.ReadList("SELECT " + WorkTypeColumns + " FROM WorkType ORDER BY Id", null, ReadCurrentDBWorkType));
        }
    }
}
