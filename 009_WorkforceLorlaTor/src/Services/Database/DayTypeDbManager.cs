using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Day types (kinds of leave and unavailability) in table DayType. So far only the row reader
    /// that other managers use when they join DayType; the manager methods come with the screens
    /// that use them.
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
            throw new NotSupportedException();
        }

        public Collection<DayType> RetrieveList(DayTypeListType listType)
        {
            throw new NotSupportedException();
        }

        public void Update(int id, DayType dayType)
        {
            throw new NotSupportedException();
        }

        public Collection<DayType> RetrieveActiveList()
        {
            throw new NotSupportedException();
        }

        public Collection<DayType> RetrieveActiveList(DayTypeListType listType)
        {
            throw new NotSupportedException();
        }

        public void Create(DayType dayType)
        {
            throw new NotSupportedException();
        }
    }
}
