using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Day types (kinds of leave and unavailability) in table DayType, with the row reader that
    /// other managers use when they join DayType.
    /// </summary>
    public class DayTypeDbManager : BaseDBManager, IDayTypeManager
    {
        public static readonly string[] Columns = new string[] { "Id", "Description", "IsActive",
            "IsLeave", "IsLeavePaid", "IsKioskLeaveRequest", "IsLiability", "ShowLiabilityAfterYears", "UpdateNumber" };

        public DayTypeDbManager()
        {
        }

        public DayTypeDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public static DayType ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new DayType
            {
                Id = reader.ValueAs<int>(mapping["Id"], 0),
                Description = reader.ValueAs<string>(mapping["Description"], string.Empty),
                Active = reader.ValueAs<bool>(mapping["IsActive"], false),
                IsLeave = reader.ValueAs<bool>(mapping["IsLeave"], false),
                IsLeavePaid = reader.ValueAs<bool>(mapping["IsLeavePaid"], false),
                IsKioskLeaveRequest = reader.ValueAs<bool>(mapping["IsKioskLeaveRequest"], false),
                IsLiability = reader.ValueAs<bool>(mapping["IsLiability"], false),
                ShowLiabilityAfterYears = reader.ValueAs<int>(mapping["ShowLiabilityAfterYears"], 0),
                UpdateNumber = reader.ValueAs<int>(mapping["UpdateNumber"], 0)
            };
        }

        public DayType Retrieve(int id)
        {
            throw new NotSupportedException();
        }

        public Collection<DayType> RetrieveList()
        {
            return RetrieveList(DayTypeListType.All);
        }

        public Collection<DayType> RetrieveList(DayTypeListType listType)
        {
            return Retrieve(ListCondition(listType));
        }

        /// <summary>
        /// Saves the day type's settings; its UpdateNumber counts the changes.
        /// </summary>
        public void Update(int id, DayType dayType)
        {
            this.Execute(@"UPDATE DayType SET Description=@Description, IsActive=@IsActive, IsLeave=@IsLeave, IsLeavePaid=@IsLeavePaid,
                           IsKioskLeaveRequest=@IsKioskLeaveRequest, IsLiability=@IsLiability, ShowLiabilityAfterYears=@ShowLiabilityAfterYears,
                           UpdateNumber=UpdateNumber+1 WHERE Id=@Id",
                command => AddParameters(command, id, dayType));
        }

        public Collection<DayType> RetrieveActiveList()
        {
            return RetrieveActiveList(DayTypeListType.All);
        }

        public Collection<DayType> RetrieveActiveList(DayTypeListType listType)
        {
            return Retrieve(ListCondition(listType) + " AND IsActive=1");
        }

        /// <summary>
        /// Adds the day type under the next free Id, which it then holds. A description that another
        /// day type has already is refused by the table.
        /// </summary>
        public void Create(DayType dayType)
        {
            int id = Convert.ToInt32(this.Scalar("SELECT COALESCE(MAX(Id), 0) + 1 FROM DayType", null), CultureInfo.InvariantCulture);
            this.Execute(@"INSERT INTO DayType (Id, Description, IsActive, IsLeave, IsLeavePaid, IsKioskLeaveRequest, IsLiability, ShowLiabilityAfterYears, UpdateNumber)
                           VALUES (@Id, @Description, @IsActive, @IsLeave, @IsLeavePaid, @IsKioskLeaveRequest, @IsLiability, @ShowLiabilityAfterYears, 0)",
                command => AddParameters(command, id, dayType));
            dayType.Id = id;
        }

        /// <summary>
        /// The condition on DayType of a list: leave, kiosk leave requests or liabilities; Planning
        /// lists the day types that are not leave; All and Historical list every day type.
        /// </summary>
        private static string ListCondition(DayTypeListType listType)
        {
            switch (listType)
            {
                case DayTypeListType.Planning:
                    return "IsLeave=0";
                case DayTypeListType.Leave:
                    return "IsLeave=1";
                case DayTypeListType.Kiosk:
                    return "IsKioskLeaveRequest=1";
                case DayTypeListType.Liability:
                    return "IsLiability=1";
                default:
                    return "1=1";
            }
        }

        private Collection<DayType> Retrieve(string condition)
        {
            DatabaseOrdinalMapping mapping = null;
            return new Collection<DayType>(this.ReadList("SELECT " + Columns.ColumnSelectList() + " FROM DayType WHERE " + condition + " ORDER BY Description", null,
                reader => ReadCurrentRow(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, Columns)))));
        }

        private static void AddParameters(DbCommand command, int id, DayType dayType)
        {
            command.CreateParameter("@Id", DbType.Int32, id);
            command.CreateParameter("@Description", DbType.String, dayType.Description);
            command.CreateParameter("@IsActive", DbType.Boolean, dayType.Active);
            command.CreateParameter("@IsLeave", DbType.Boolean, dayType.IsLeave);
            command.CreateParameter("@IsLeavePaid", DbType.Boolean, dayType.IsLeavePaid);
            command.CreateParameter("@IsKioskLeaveRequest", DbType.Boolean, dayType.IsKioskLeaveRequest);
            command.CreateParameter("@IsLiability", DbType.Boolean, dayType.IsLiability);
            command.CreateParameter("@ShowLiabilityAfterYears", DbType.Int32, dayType.ShowLiabilityAfterYears);
        }
    }
}
