using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Transactions;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Working hours (standard weeks) in table WorkingHours, with their day-by-day hours in
    /// WorkingHoursDetail and their limits per week in WorkingHoursLimit (both saved with their
    /// working hours), and the day categories in WorkingHoursCategory.
    /// </summary>
    public class WorkingHoursDbManager : BaseDBManager, IWorkingHoursManager
    {
        public static readonly string[] Columns = new string[] { "Id", "Description", "WorkTypeId", "WeekCycleCount",
            "DefaultHoursPerWeek", "LeaveHoursPerDay" };

        public static readonly string[] DetailColumns = new string[] { "WorkingHoursId", "CategoryId", "DayOfWeek", "RosterCycleId",
            "NormalHours", "MinimumHours", "LeaveHours", "PublicHolidayLeaveHours" };

        public static readonly string[] LimitColumns = new string[] { "WorkingHoursId", "CategoryId", "RosterCycleId",
            "MinimumAmountInWeek", "MaximumAmountInWeek" };

        public static readonly string[] CategoryColumns = new string[] { "Id", "Description", "Colour", "ImageId" };

        public WorkingHoursDbManager()
        {
        }

        public WorkingHoursDbManager(string connectionString)
            : base(connectionString)
        {
        }

        #region Readers
        /// <summary>
        /// Reads working hours selected with ColumnSelectList("wh", Columns) and WorkTypeColumns.
        /// </summary>
        public static WorkingHours ReadCurrentRow(DbDataReader reader)
        {
            var hours = new WorkingHours
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, "whId"),
                Description = DBUtilities.ValueAsString(reader, "whDescription"),
                WorkType = WorkTypeDbManager.ReadCurrentDBWorkType(reader),
                WeekCycleCount = DBUtilities.ValueAs(reader, reader.GetOrdinal("whWeekCycleCount"), (short)1),
                DefaultHoursPerWeek = DBUtilities.ValueAs(reader, reader.GetOrdinal("whDefaultHoursPerWeek"), 0d),
                LeaveHoursPerDay = DBUtilities.ValueAsDecimal(reader, "whLeaveHoursPerDay")
            };
            hours.WorkType.Id = DBUtilities.ValueAsInt(reader, "whWorkTypeId");
            return hours;
        }

        /// <summary>
        /// Reads a category selected with ColumnSelectList(prefix, CategoryColumns).
        /// </summary>
        public static WorkingHoursCategory ReadCurrentCategory(string prefix, DbDataReader reader)
        {
            return new WorkingHoursCategory(DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "Id"), DBUtilities.ValueAsString(reader, prefix + "Description"))
            {
                Colour = DBUtilities.ValueAsInt(reader, prefix + "Colour"),
                ImageId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "ImageId")
            };
        }

        /// <summary>
        /// Reads a detail selected with ColumnSelectList("whd", DetailColumns) and its category ("whc").
        /// </summary>
        public static WorkingHoursDetail ReadCurrentDetail(DbDataReader reader)
        {
            var detail = new WorkingHoursDetail
            {
                Category = ReadCurrentCategory("whc", reader),
                DayOfWeek = (DayOfWeek)DBUtilities.ValueAsInt(reader, "whdDayOfWeek"),
                RosterCycleId = DBUtilities.ValueAsInt(reader, "whdRosterCycleId"),
                NormalHours = DBUtilities.ValueAsDecimal(reader, "whdNormalHours"),
                MinimumHours = DBUtilities.ValueAsDecimal(reader, "whdMinimumHours"),
                LeaveHours = DBUtilities.ValueAsDecimal(reader, "whdLeaveHours"),
                PublicHolidayLeaveHours = DBUtilities.ValueAsDecimal(reader, "whdPublicHolidayLeaveHours")
            };
            detail.Category.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "whdCategoryId");
            return detail;
        }

        private static readonly string SelectDetails = "SELECT " + StringUtilities.ColumnSelectList("whd", DetailColumns) + ", "
            + StringUtilities.ColumnSelectList("whc", CategoryColumns)
            + " FROM WorkingHoursDetail whd LEFT JOIN WorkingHoursCategory whc ON whc.Id = whd.CategoryId";

        private static readonly string SelectWorkingHours = "SELECT " + StringUtilities.ColumnSelectList("wh", Columns) + ", "
            + WorkTypeDbManager.WorkTypeColumns
            + " FROM WorkingHours wh LEFT JOIN WorkType ON WorkType.Id = wh.WorkTypeId";
        #endregion

        #region Standard hours
        public Dictionary<Guid, Collection<WorkingHoursDetail>> RetrieveWorkingHoursLookup()
        {
            var lookup = new Dictionary<Guid, Collection<WorkingHoursDetail>>();
            foreach (KeyValuePair<Guid, WorkingHoursDetail> row in this.ReadList(SelectDetails, null,
                reader => new KeyValuePair<Guid, WorkingHoursDetail>(DBUtilities.ValueAsUniqueIdentifier(reader, "whdWorkingHoursId"), ReadCurrentDetail(reader))))
            {
                Guid workingHoursId = row.Key;
                if (!lookup.ContainsKey(workingHoursId))
                {
                    lookup.Add(workingHoursId, new Collection<WorkingHoursDetail>());
                }

                lookup[workingHoursId].Add(row.Value);
            }

            return lookup;
        }

        /// <summary>
        /// The hours of the employee's working hours for the day of the week of the roster date, in
        /// the category and week of the cycle; null when they have none.
        /// </summary>
        public WorkingHoursDetail Retrieve(Employee employee, DateTime rosterDate, WorkingHoursCategory category, int weekCycleId)
        {
            return this.ReadFirst(SelectDetails + @" WHERE whd.WorkingHoursId=@WorkingHoursId AND whd.CategoryId=@CategoryId
                                                            AND whd.DayOfWeek=@DayOfWeek AND whd.RosterCycleId=@RosterCycleId", cmd =>
            {
                DBUtilities.CreateParameter(cmd, "@WorkingHoursId", DbType.Guid, employee.WorkingHours.Id);
                DBUtilities.CreateParameter(cmd, "@CategoryId", DbType.Guid, category.Id);
                DBUtilities.CreateParameter(cmd, "@DayOfWeek", DbType.Int32, (int)rosterDate.DayOfWeek);
                DBUtilities.CreateParameter(cmd, "@RosterCycleId", DbType.Int32, weekCycleId);
            }, ReadCurrentDetail);
        }

        public decimal CalculateMinimumHours(Employee employee, DateTime rosterDate, WorkingHoursCategory category, int weekCycleId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The employee's standard hours on the roster date (their leave hours when isLeaveHours),
        /// from their working hours; 0 when these have none for that day.
        /// </summary>
        public decimal CalculateEmployeeStandardHours(Employee employee, DateTime rosterDate, WorkingHoursCategory category, bool isLeaveHours, int weekCycleId)
        {
            WorkingHoursDetail detail = Retrieve(employee, rosterDate, category, weekCycleId);
            if (detail == null)
            {
                return 0m;
            }

            return isLeaveHours ? detail.LeaveHours : detail.NormalHours;
        }

        public decimal CalculatePublicHolidayStandardHours(Employee employee, DateTime rosterDate, WorkingHoursCategory category, int weekCycleId)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Employees
        public int EmployeeCount(WorkingHours workingHour)
        {
            return this.Count("SELECT COUNT(*) FROM Employee WHERE WorkingHoursId=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, workingHour.Id));
        }

        public Dictionary<Guid, int> RetrieveEmployeeCounts()
        {
            return this.ReadCounts("SELECT WorkingHoursId, COUNT(Id) FROM Employee WHERE WorkingHoursId IS NOT NULL GROUP BY WorkingHoursId", null);
        }
        #endregion

        #region General
        /// <summary>
        /// Saves new working hours with their details and limits.
        /// </summary>
        public void Create(WorkingHours hours)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                hours.Id = Guid.NewGuid().ToComb();
                this.Execute(@"INSERT INTO WorkingHours (
                                Id, Description, WorkTypeId, WeekCycleCount, DefaultHoursPerWeek, LeaveHoursPerDay
                            ) VALUES (
                                @Id, @Description, @WorkTypeId, @WeekCycleCount, @DefaultHoursPerWeek, @LeaveHoursPerDay
                            )",
                    cmd => AddParameters(cmd, hours.Id, hours));
                CreateDetailsAndLimits(hours.Id, hours);
                scope.Complete();
            }
        }

        /// <summary>
        /// Saves the working hours and replaces their details and limits with theirs.
        /// </summary>
        public void Update(Guid id, WorkingHours hours)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                this.Execute(@"UPDATE WorkingHours SET
                                Description=@Description, WorkTypeId=@WorkTypeId, WeekCycleCount=@WeekCycleCount,
                                DefaultHoursPerWeek=@DefaultHoursPerWeek, LeaveHoursPerDay=@LeaveHoursPerDay
                            WHERE Id=@Id",
                    cmd => AddParameters(cmd, id, hours));
                this.Execute("DELETE FROM WorkingHoursDetail WHERE WorkingHoursId=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id));
                this.Execute("DELETE FROM WorkingHoursLimit WHERE WorkingHoursId=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id));
                CreateDetailsAndLimits(id, hours);
                scope.Complete();
            }
        }

        private static void AddParameters(DbCommand cmd, Guid id, WorkingHours hours)
        {
            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
            DBUtilities.CreateParameter(cmd, "@Description", DbType.String, hours.Description);
            DBUtilities.CreateParameter(cmd, "@WorkTypeId", DbType.Int32, hours.WorkType.Id);
            DBUtilities.CreateParameter(cmd, "@WeekCycleCount", DbType.Int16, hours.WeekCycleCount);
            DBUtilities.CreateParameter(cmd, "@DefaultHoursPerWeek", DbType.Double, hours.DefaultHoursPerWeek);
            DBUtilities.CreateParameter(cmd, "@LeaveHoursPerDay", DbType.Decimal, hours.LeaveHoursPerDay);
        }

        private void CreateDetailsAndLimits(Guid id, WorkingHours hours)
        {
            foreach (WorkingHoursDetail detail in hours.Details)
            {
                this.Execute(@"INSERT INTO WorkingHoursDetail (
                                WorkingHoursId, CategoryId, DayOfWeek, RosterCycleId, NormalHours, MinimumHours, LeaveHours, PublicHolidayLeaveHours
                            ) VALUES (
                                @WorkingHoursId, @CategoryId, @DayOfWeek, @RosterCycleId, @NormalHours, @MinimumHours, @LeaveHours, @PublicHolidayLeaveHours
                            )",
                    cmd =>
                    {
                        DBUtilities.CreateParameter(cmd, "@WorkingHoursId", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@CategoryId", DbType.Guid, detail.Category.Id);
                        DBUtilities.CreateParameter(cmd, "@DayOfWeek", DbType.Int32, (int)detail.DayOfWeek);
                        DBUtilities.CreateParameter(cmd, "@RosterCycleId", DbType.Int32, detail.RosterCycleId);
                        DBUtilities.CreateParameter(cmd, "@NormalHours", DbType.Decimal, detail.NormalHours);
                        DBUtilities.CreateParameter(cmd, "@MinimumHours", DbType.Decimal, detail.MinimumHours);
                        DBUtilities.CreateParameter(cmd, "@LeaveHours", DbType.Decimal, detail.LeaveHours);
                        DBUtilities.CreateParameter(cmd, "@PublicHolidayLeaveHours", DbType.Decimal, detail.PublicHolidayLeaveHours);
                    });
            }

            foreach (WorkingHoursLimit limit in hours.Limits)
            {
                limit.WorkingHourId = id;
                this.Execute(@"INSERT INTO WorkingHoursLimit (
                                WorkingHoursId, CategoryId, RosterCycleId, MinimumAmountInWeek, MaximumAmountInWeek
                            ) VALUES (
                                @WorkingHoursId, @CategoryId, @RosterCycleId, @MinimumAmountInWeek, @MaximumAmountInWeek
                            )",
                    cmd =>
                    {
                        DBUtilities.CreateParameter(cmd, "@WorkingHoursId", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@CategoryId", DbType.Guid, limit.Category.Id);
                        DBUtilities.CreateParameter(cmd, "@RosterCycleId", DbType.Int32, limit.RosterCycleId);
                        DBUtilities.CreateParameter(cmd, "@MinimumAmountInWeek", DbType.Int32, limit.MinimumAmountInWeek);
                        DBUtilities.CreateParameter(cmd, "@MaximumAmountInWeek", DbType.Int32, limit.MaximumAmountInWeek);
                    });
            }
        }

        /// <summary>
        /// Deletes the working hours; their details and limits go with them.
        /// </summary>
        public void Delete(Guid id)
        {
            this.Execute("DELETE FROM WorkingHours WHERE Id=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id));
        }

        /// <summary>
        /// The working hours with their details and limits.
        /// </summary>
        public WorkingHours Retrieve(Guid id)
        {
            Collection<WorkingHours> list = Select(" WHERE wh.Id=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id));
            if (list.Count == 0)
            {
                return null;
            }

            WorkingHours hours = list[0];
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = connection.CreateDefaultCommand())
                    {
                        cmd.CommandText = SelectDetails + " WHERE whd.WorkingHoursId=@Id ORDER BY whd.RosterCycleId, whd.DayOfWeek";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                hours.AddDetail(ReadCurrentDetail(reader));
                            }
                        }
                    }

                    using (DbCommand cmd = connection.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("whl", LimitColumns) + ", "
                            + StringUtilities.ColumnSelectList("whc", CategoryColumns)
                            + @" FROM WorkingHoursLimit whl LEFT JOIN WorkingHoursCategory whc ON whc.Id = whl.CategoryId
                                WHERE whl.WorkingHoursId=@Id ORDER BY whl.RosterCycleId";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var limit = new WorkingHoursLimit
                                {
                                    WorkingHourId = DBUtilities.ValueAsUniqueIdentifier(reader, "whlWorkingHoursId"),
                                    Category = ReadCurrentCategory("whc", reader),
                                    RosterCycleId = DBUtilities.ValueAsInt(reader, "whlRosterCycleId"),
                                    MinimumAmountInWeek = DBUtilities.ValueAsInt(reader, "whlMinimumAmountInWeek"),
                                    MaximumAmountInWeek = DBUtilities.ValueAsInt(reader, "whlMaximumAmountInWeek")
                                };
                                limit.Category.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "whlCategoryId");
                                hours.AddLimit(limit);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return hours;
        }

        /// <summary>
        /// All working hours, without their details and limits.
        /// </summary>
        public Collection<WorkingHours> RetrieveList()
        {
            return Select(string.Empty, cmd => { });
        }

        /// <summary>
        /// The working hours of the work type, without their details and limits.
        /// </summary>
        public Collection<WorkingHours> RetrieveList(WorkTypeCode workType)
        {
            return Select(" WHERE wh.WorkTypeId=@WorkTypeId", cmd => DBUtilities.CreateParameter(cmd, "@WorkTypeId", DbType.Int32, (int)workType));
        }

        private Collection<WorkingHours> Select(string where, Action<DbCommand> parameters)
        {
            return new Collection<WorkingHours>(this.ReadList(SelectWorkingHours + where + " ORDER BY wh.Description", parameters, ReadCurrentRow));
        }
        #endregion

        #region Categories
        public void CreateCategory(WorkingHoursCategory category)
        {
            category.Id = Guid.NewGuid().ToComb();
            this.Execute("INSERT INTO WorkingHoursCategory (Id, Description, Colour, ImageId) VALUES (@Id, @Description, @Colour, @ImageId)",
                cmd => AddCategoryParameters(cmd, category.Id, category));
        }

        public void UpdateCategory(Guid id, WorkingHoursCategory category)
        {
            this.Execute("UPDATE WorkingHoursCategory SET Description=@Description, Colour=@Colour, ImageId=@ImageId WHERE Id=@Id",
                cmd => AddCategoryParameters(cmd, id, category));
        }

        private static void AddCategoryParameters(DbCommand cmd, Guid id, WorkingHoursCategory category)
        {
            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
            DBUtilities.CreateParameter(cmd, "@Description", DbType.String, category.Description);
            DBUtilities.CreateParameter(cmd, "@Colour", DbType.Int32, category.Colour);
            DBUtilities.CreateParameter(cmd, "@ImageId", DbType.Guid, category.ImageId.NullIfDefault());
        }

        public void DeleteCategory(Guid id)
        {
            this.Execute("DELETE FROM WorkingHoursCategory WHERE Id=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id));
        }

        /// <summary>
        /// The category with the id; an empty category where none matches (a new one's Id is empty).
        /// </summary>
        public WorkingHoursCategory RetrieveCategory(Guid id)
        {
            Collection<WorkingHoursCategory> list = SelectCategories(" WHERE whc.Id=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id));
            return list.Count == 0 ? new WorkingHoursCategory() : list[0];
        }

        public Collection<WorkingHoursCategory> RetrieveCategories()
        {
            return SelectCategories(string.Empty, cmd => { });
        }

        private Collection<WorkingHoursCategory> SelectCategories(string where, Action<DbCommand> parameters)
        {
            return new Collection<WorkingHoursCategory>(this.ReadList("SELECT " + StringUtilities.ColumnSelectList("whc", CategoryColumns) + " FROM WorkingHoursCategory whc"
                            + where + " ORDER BY whc.Description", parameters, reader => ReadCurrentCategory("whc", reader)));
        }

        /// <summary>
        /// The number of working hours that have hours or limits in the category.
        /// </summary>
        public int WorkingHourCount(Guid categoryId)
        {
            return this.Count(@"SELECT COUNT(*) FROM WorkingHours WHERE
                            EXISTS (SELECT 1 FROM WorkingHoursDetail WHERE WorkingHoursDetail.WorkingHoursId = WorkingHours.Id AND WorkingHoursDetail.CategoryId=@Id)
                            OR EXISTS (SELECT 1 FROM WorkingHoursLimit WHERE WorkingHoursLimit.WorkingHoursId = WorkingHours.Id AND WorkingHoursLimit.CategoryId=@Id)",
                cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, categoryId));
        }

        public bool CategoryExists(string description)
        {
            return this.Count("SELECT COUNT(*) FROM WorkingHoursCategory WHERE Description=@Description",
                cmd => DBUtilities.CreateParameter(cmd, "@Description", DbType.String, description)) != 0;
        }
        #endregion
    }
}
