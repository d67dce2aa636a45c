using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Transactions;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;
using Calendar = Workforce.LorlaTor.Core.Calendar;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Public holiday calendars (table Calendar, a tree through SuperCalendarId) and their days
    /// (CalendarPublic), employee calendars (CalendarEmployee: one row per employee and date with its
    /// leave or unavailability and its standard week category) and the employees' standard working
    /// weeks (EmployeeStandardWeek).
    /// </summary>
    public class CalendarDbManager : BaseDBManager, ICalendarManager
    {
        public static readonly string[] Columns = new string[] { "Id", "Description", "SuperCalendarId" };

        public static readonly string[] PublicColumns = new string[] { "Id", "CalendarDate", "DayTypeCode",
            "Description", "StartTime", "EndTime", "UpdateNumber" };

        public static readonly string[] EmployeeColumns = new string[] { "Id", "EmployeeId", "CalendarDate",
            "DayTypeId", "IsFullDay", "StartTime", "EndTime", "IsPaid", "IsPaidInAdvance", "IsPaidInWeekending",
            "IsCertificateRequired", "AreaId", "CategoryId", "UserComments", "Status", "ApprovedBy", "ApprovedDate",
            "ProcessedInWeekending", "LeaveHours" };

        public static readonly string[] StandardWeekColumns = new string[] { "EmployeeId", "WeekNumber", "DayOfWeek", "CategoryId" };

        public CalendarDbManager()
        {
        }

        public CalendarDbManager(string connectionString)
            : base(connectionString)
        {
        }

        #region readers
        public static Calendar ReadCurrentCalendar(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new Calendar(
                reader.ValueAs(mapping["Id"], Guid.Empty),
                reader.ValueAs(mapping["Description"], string.Empty),
                reader.ValueAs(mapping["SuperCalendarId"], Guid.Empty));
        }

        public static CalendarPublic ReadCurrentPublicDay(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new CalendarPublic(reader.ValueAs(mapping["CalendarDate"], DateTime.MinValue), reader.ValueAs(mapping["DayTypeCode"], PublicDayType.None))
            {
                Id = reader.ValueAs(mapping["Id"], Guid.Empty),
                Description = reader.ValueAs(mapping["Description"], string.Empty),
                StartTime = reader.ValueAs(mapping["StartTime"], 0),
                EndTime = reader.ValueAs(mapping["EndTime"], 0),
                UpdateNumber = reader.ValueAs(mapping["UpdateNumber"], 0)
            };
        }

        /// <summary>
        /// Reads a calendar day selected by EmployeeCalendarSelect: the CE columns, the employee's
        /// name, its day type (DT) and the area its leave is costed to (A).
        /// </summary>
        public static CalendarEmployee ReadCurrentEmployeeDay(DbDataReader reader, DatabaseOrdinalMapping mapping, DatabaseOrdinalMapping dayTypeMapping)
        {
            var day = new CalendarEmployee
            {
                Id = reader.ValueAs(mapping["Id"], Guid.Empty),
                CalendarDate = reader.ValueAs(mapping["CalendarDate"], DateTime.MinValue),
                UserComments = reader.ValueAs(mapping["UserComments"], string.Empty),
                Status = reader.ValueAs(mapping["Status"], EmployeeLeaveRequestApprovalStatus.Unapproved),
                ApprovedBy = new SecurityUser { Id = reader.ValueAs(mapping["ApprovedBy"], Guid.Empty) },
                ApprovedDate = reader.ValueAs(mapping["ApprovedDate"], DateTime.MinValue),
                ProcessedInWeekending = reader.ValueAs(mapping["ProcessedInWeekending"], DateTime.MinValue),
                LeaveHours = reader.ValueAs(mapping["LeaveHours"], 0m)
            };
            day.Employee.Id = reader.ValueAs(mapping["EmployeeId"], Guid.Empty);
            day.Employee.FirstName = DBUtilities.ValueAsString(reader, "EFirstName");
            day.Employee.LastName = DBUtilities.ValueAsString(reader, "ELastName");
            day.Category.Id = reader.ValueAs(mapping["CategoryId"], Guid.Empty);

            day.NotAvailable.IsFullDay = reader.ValueAs(mapping["IsFullDay"], false);
            day.NotAvailable.StartTime = reader.ValueAs(mapping["StartTime"], 0);
            day.NotAvailable.EndTime = reader.ValueAs(mapping["EndTime"], 0);
            day.NotAvailable.IsPaid = reader.ValueAs(mapping["IsPaid"], false);
            day.NotAvailable.IsPaidInAdvance = reader.ValueAs(mapping["IsPaidInAdvance"], false);
            day.NotAvailable.IsPaidInWeekending = reader.ValueAs(mapping["IsPaidInWeekending"], DateTime.MinValue);
            day.NotAvailable.IsCertificateRequired = reader.ValueAs(mapping["IsCertificateRequired"], false);
            if (!reader.IsDBNull(dayTypeMapping["Id"]))
            {
                day.NotAvailable.DayType = DayTypeDbManager.ReadCurrentRow(reader, dayTypeMapping);
            }
            day.NotAvailable.Area = AreaDbManager.ReadCurrentAreaRecord("A", reader);
            return day;
        }

        public static EmployeeStandardWeek ReadCurrentStandardDay(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            var day = new EmployeeStandardWeek
            {
                EmployeeId = reader.ValueAs(mapping["EmployeeId"], Guid.Empty),
                WeekNumber = reader.ValueAs(mapping["WeekNumber"], 0),
                DayOfWeek = (DayOfWeek)reader.ValueAs(mapping["DayOfWeek"], 0)
            };
            day.Category.Id = reader.ValueAs(mapping["CategoryId"], Guid.Empty);
            return day;
        }

        private static readonly string EmployeeCalendarSelect = "SELECT " + "CE".ColumnSelectList(EmployeeColumns)
            + ", E.FirstName AS EFirstName, E.LastName AS ELastName, " + "DT".ColumnSelectList(DayTypeDbManager.Columns)
            + ", " + "A".ColumnSelectList(AreaDbManager.Columns) + @" FROM CalendarEmployee CE
                INNER JOIN Employee E ON E.Id = CE.EmployeeId
                LEFT JOIN DayType DT ON DT.Id = CE.DayTypeId
                LEFT JOIN Area A ON A.Id = CE.AreaId ";
        #endregion

        #region query helpers
        /// <summary>
        /// The employee calendar days that the WHERE clause (on CE and E) selects, by employee and date.
        /// </summary>
        private List<CalendarEmployee> RetrieveEmployeeDays(string where, Action<DbCommand> parameters)
        {
            DatabaseOrdinalMapping mapping = null;
            DatabaseOrdinalMapping dayTypeMapping = null;
            return this.ReadList(EmployeeCalendarSelect + where + " ORDER BY CE.EmployeeId, CE.CalendarDate", parameters,
                reader => ReadCurrentEmployeeDay(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, "CE", EmployeeColumns)),
                    dayTypeMapping ?? (dayTypeMapping = new DatabaseOrdinalMapping(reader, "DT", DayTypeDbManager.Columns))));
        }

        private List<Calendar> RetrieveCalendars(string where, Action<DbCommand> parameters)
        {
            DatabaseOrdinalMapping mapping = null;
            return this.ReadList("SELECT " + Columns.ColumnSelectList() + " FROM Calendar " + where + " ORDER BY Description", parameters,
                reader => ReadCurrentCalendar(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, Columns))));
        }

        private IEnumerable<Calendar> RetrieveCalendarList(CalendarType calendarType)
        {
            if (calendarType == CalendarType.Base)
            {
                return RetrieveCalendars("WHERE SuperCalendarId IS NULL", cmd => { });
            }

            return RetrieveCalendars(string.Empty, cmd => { });
        }

        private List<CalendarPublic> RetrievePublicDays(Guid calendarId, DateTime startDate, DateTime endDate)
        {
            DatabaseOrdinalMapping mapping = null;
            return this.ReadList("SELECT " + PublicColumns.ColumnSelectList() + @" FROM CalendarPublic
                                            WHERE CalendarId=@CalendarId AND CalendarDate BETWEEN @StartDate AND @EndDate
                                            ORDER BY CalendarDate", cmd =>
                {
                    cmd.CreateParameter("@CalendarId", DbType.Guid, calendarId);
                    cmd.CreateParameter("@StartDate", DbType.Date, startDate.Date);
                    cmd.CreateParameter("@EndDate", DbType.Date, endDate.Date);
                },
                reader => ReadCurrentPublicDay(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, PublicColumns))));
        }

        private List<Guid> RetrieveIds(string sql, Action<DbCommand> parameters)
        {
            return this.ReadList(sql, parameters, reader => reader.ValueAs(0, Guid.Empty));
        }

        private List<EmployeeStandardWeek> RetrieveStandardDays(string sql, Action<DbCommand> parameters)
        {
            DatabaseOrdinalMapping mapping = null;
            return this.ReadList(sql, parameters,
                reader => ReadCurrentStandardDay(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, "ESW", StandardWeekColumns))));
        }
        #endregion

        #region leave
        public void RecalculateEmployeeLeave(DateTime onDate)
        {
            throw new NotSupportedException();
        }

        public void RecalculateEmployeeLeave(WorkingHours workingHours)
        {
            throw new NotSupportedException();
        }

        public LeaveRequestResponse Request(Guid employeeId, IEnumerable<EmployeeLeaveRequest> request)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Whether an employee of the user's departments has a day (leave or unavailability) in the
        /// calendar that is not approved yet.
        /// </summary>
        public bool IsPendingLeave(Guid userId)
        {
            return Convert.ToInt32(this.Scalar(@"SELECT COUNT(*) FROM CalendarEmployee CE
                                    INNER JOIN Employee E ON E.Id = CE.EmployeeId
                                    INNER JOIN dbo.UserDepartments(@UserId) UD ON UD.AreaId = E.DefaultAreaId
                                    WHERE CE.Status=@Status AND CE.DayTypeId <> 0",
                cmd =>
                {
                    cmd.CreateParameter("@UserId", DbType.Guid, userId);
                    cmd.CreateParameter("@Status", DbType.Int32, EmployeeLeaveRequestApprovalStatus.Unapproved);
                }), CultureInfo.InvariantCulture) > 0;
        }

        public IEnumerable<CalendarEmployee> RetrievePendingLeave(Guid userId, Guid siteId)
        {
            throw new NotSupportedException();
        }

        public CalendarBlockedRange RetrieveBlockedRange(Guid siteId, DateTime forDate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeLeaveAuditLog> RetrieveAuditLog(Guid employeeId, DateTime startDate, DateTime endDate, bool filterOnActionedDate)
        {
            throw new NotSupportedException();
        }

        public void CreateLeaveAudit(Guid groupId, EmployeeLeaveAuditLog log)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<CalendarBlockedRange> RetrieveBlockedDatesForEmployee(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<CalendarBlockedRange> RetrieveBlockedDates(Guid groupId, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<CalendarBlockedRange> RetrieveBlockedDates(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public void CreateBlockedDateRange(CalendarBlockedRange range)
        {
            throw new NotSupportedException();
        }

        public void UpdateBlockedDateRange(CalendarBlockedRange range)
        {
            throw new NotSupportedException();
        }

        public void DeleteBlockedDateRange(Guid id)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region standard working week
        /// <summary>
        /// Gives an employee whose work type requires a standard working week the weeks 1 to
        /// cycleWeeks, every day a Normal day where it has none yet, and removes the weeks past them.
        /// </summary>
        public void InitialiseStandardWorkingWeek(Employee employee, int cycleWeeks)
        {
            if (!employee.WorkType.RequiresStandardWorkingWeek)
            {
                return;
            }

            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                this.Execute("DELETE FROM EmployeeStandardWeek WHERE EmployeeId=@EmployeeId AND WeekNumber > @WeekNumber", cmd =>
                {
                    cmd.CreateParameter("@EmployeeId", DbType.Guid, employee.Id);
                    cmd.CreateParameter("@WeekNumber", DbType.Int32, cycleWeeks);
                });

                for (int week = 1; week <= cycleWeeks; week++)
                {
                    foreach (DayOfWeek dayOfWeek in Enum.GetValues(typeof(DayOfWeek)))
                    {
                        this.Execute(@"INSERT INTO EmployeeStandardWeek (EmployeeId, WeekNumber, DayOfWeek, CategoryId)
                                  SELECT @EmployeeId, @WeekNumber, @DayOfWeek, @CategoryId
                                  WHERE NOT EXISTS (SELECT 1 FROM EmployeeStandardWeek
                                                    WHERE EmployeeId=@EmployeeId AND WeekNumber=@WeekNumber AND DayOfWeek=@DayOfWeek)", cmd =>
                        {
                            cmd.CreateParameter("@EmployeeId", DbType.Guid, employee.Id);
                            cmd.CreateParameter("@WeekNumber", DbType.Int32, week);
                            cmd.CreateParameter("@DayOfWeek", DbType.Int32, dayOfWeek);
                            cmd.CreateParameter("@CategoryId", DbType.Guid, WorkingHoursCategory.Normal.Id);
                        });
                    }
                }

                scope.Complete();
            }
        }

        /// <summary>
        /// The current employees of the group in the user's departments whose work type requires a
        /// standard working week and whose calendar has no standard day in the week ending on
        /// weekending.
        /// </summary>
        public IEnumerable<Guid> EmployeeRequiringStandardWorkingWeek(Guid userId, Guid groupId, DateTime weekending, int weekNumber)
        {
            return RetrieveIds(@"SELECT E.Id FROM Employee E
                                 INNER JOIN WorkType WT ON WT.Id = E.WorkTypeId
                                 INNER JOIN dbo.UserDepartments(@UserId) UD ON UD.AreaId = E.DefaultAreaId
                                 WHERE E.GroupId=@GroupId AND E.EmployStatusCodeId=@Current AND WT.RequiresStandardWorkingWeek=1
                                 AND NOT EXISTS (SELECT 1 FROM CalendarEmployee CE WHERE CE.EmployeeId = E.Id
                                                 AND CE.CategoryId IS NOT NULL AND CE.CalendarDate BETWEEN @StartDate AND @Weekending)",
                cmd =>
                {
                    cmd.CreateParameter("@UserId", DbType.Guid, userId);
                    cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                    cmd.CreateParameter("@Current", DbType.Int32, EmploymentStatus.Current);
                    cmd.CreateParameter("@StartDate", DbType.Date, weekending.Date.AddDays(-6));
                    cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                });
        }

        /// <summary>
        /// Sets the standard week category of the employee's calendar day, adding the day when the
        /// calendar does not have it yet; its leave stays as it is.
        /// </summary>
        public void SynchoniseStandardDay(CalendarEmployee calendar)
        {
            this.Execute(@"MERGE INTO CalendarEmployee AS Target
                      USING (VALUES (@EmployeeId, @CalendarDate)) AS Source(EmployeeId, CalendarDate)
                      ON Target.EmployeeId = Source.EmployeeId AND Target.CalendarDate = Source.CalendarDate
                      WHEN MATCHED THEN
                          UPDATE SET Target.CategoryId = @CategoryId
                      WHEN NOT MATCHED THEN
                          INSERT (Id, EmployeeId, CalendarDate, CategoryId, ProcessedInWeekending)
                          VALUES (@Id, Source.EmployeeId, Source.CalendarDate, @CategoryId, @ProcessedInWeekending);",
                cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, Guid.NewGuid().ToComb());
                    cmd.CreateParameter("@EmployeeId", DbType.Guid, calendar.EmployeeId);
                    cmd.CreateParameter("@CalendarDate", DbType.Date, calendar.CalendarDate.Date);
                    cmd.CreateParameter("@CategoryId", DbType.Guid, calendar.Category.Id.NullIfDefault());
                    cmd.CreateParameter("@ProcessedInWeekending", DbType.Date, calendar.ProcessedInWeekending.NullIfDefault());
                });
        }

        /// <summary>
        /// Fits every employee's standard working week to a new number of weeks: the weeks past
        /// it go, and the new weeks repeat the weeks of the old cycle.
        /// </summary>
        public void ChangeStandardWorkingWeeks(int oldNumberOfWeeks, int newNumberOfWeeks)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                this.Execute("DELETE FROM EmployeeStandardWeek WHERE WeekNumber > @WeekNumber", cmd =>
                    cmd.CreateParameter("@WeekNumber", DbType.Int32, newNumberOfWeeks));

                for (int week = oldNumberOfWeeks + 1; week <= newNumberOfWeeks; week++)
                {
                    int fromWeek = (week - 1) % oldNumberOfWeeks + 1;
                    this.Execute(@"INSERT INTO EmployeeStandardWeek (EmployeeId, WeekNumber, DayOfWeek, CategoryId)
                              SELECT S.EmployeeId, @WeekNumber, S.DayOfWeek, S.CategoryId FROM EmployeeStandardWeek S
                              WHERE S.WeekNumber=@FromWeek AND NOT EXISTS (SELECT 1 FROM EmployeeStandardWeek T
                                  WHERE T.EmployeeId=S.EmployeeId AND T.WeekNumber=@WeekNumber AND T.DayOfWeek=S.DayOfWeek)", cmd =>
                    {
                        cmd.CreateParameter("@WeekNumber", DbType.Int32, week);
                        cmd.CreateParameter("@FromWeek", DbType.Int32, fromWeek);
                    });
                }

                scope.Complete();
            }
        }
        #endregion

        #region employee calendars
        /// <summary>
        /// The calendar days of the group's employees that are processed (paid) in the weeks from
        /// firstWeekending to lastWeekending.
        /// </summary>
        public IEnumerable<CalendarEmployee> RetrieveEmployeeCalendarProcessedInCycle(Guid groupId, DateTime firstWeekending, DateTime lastWeekending)
        {
            return RetrieveEmployeeDays("WHERE E.GroupId=@GroupId AND CE.ProcessedInWeekending BETWEEN @FirstWeekending AND @LastWeekending", cmd =>
            {
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                cmd.CreateParameter("@FirstWeekending", DbType.Date, firstWeekending.Date);
                cmd.CreateParameter("@LastWeekending", DbType.Date, lastWeekending.Date);
            });
        }

        public IEnumerable<CalendarEmployee> RetrieveEmployeeCalendars(Guid groupId, DateTime startDate, DateTime endDate)
        {
            return RetrieveEmployeeDays("WHERE E.GroupId=@GroupId AND CE.CalendarDate BETWEEN @StartDate AND @EndDate", cmd =>
            {
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                cmd.CreateParameter("@StartDate", DbType.Date, startDate.Date);
                cmd.CreateParameter("@EndDate", DbType.Date, endDate.Date);
            });
        }

        /// <summary>
        /// The employee's calendar day, or null when the calendar has nothing on that date.
        /// </summary>
        public CalendarEmployee RetrieveEmployeeCalendar(Guid employeeId, DateTime day)
        {
            return RetrieveEmployeeDays("WHERE CE.EmployeeId=@EmployeeId AND CE.CalendarDate=@CalendarDate", cmd =>
            {
                cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                cmd.CreateParameter("@CalendarDate", DbType.Date, day.Date);
            }).FirstOrDefault();
        }

        public IEnumerable<CalendarEmployee> RetrieveEmployeeCalendar(Employee employee, int month, int year)
        {
            var firstDay = new DateTime(year, month, 1);
            return RetrieveEmployeeDays("WHERE CE.EmployeeId=@EmployeeId AND CE.CalendarDate BETWEEN @StartDate AND @EndDate", cmd =>
            {
                cmd.CreateParameter("@EmployeeId", DbType.Guid, employee.Id);
                cmd.CreateParameter("@StartDate", DbType.Date, firstDay);
                cmd.CreateParameter("@EndDate", DbType.Date, firstDay.AddMonths(1).AddDays(-1));
            });
        }

        public IEnumerable<CalendarEmployee> RetrieveEmployeeCalendar(Employee employee)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region employee standard weeks
        /// <summary>
        /// The employee's standard day for the day of week of the date in the given week of the
        /// standard working week, or null.
        /// </summary>
        public EmployeeStandardWeek RetrieveEmployeeStandardWeek(Guid employeeId, DateTime day, int weekNumber)
        {
            return RetrieveStandardDays("SELECT " + "ESW".ColumnSelectList(StandardWeekColumns) + @" FROM EmployeeStandardWeek ESW
                                         WHERE ESW.EmployeeId=@EmployeeId AND ESW.WeekNumber=@WeekNumber AND ESW.DayOfWeek=@DayOfWeek",
                cmd =>
                {
                    cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                    cmd.CreateParameter("@WeekNumber", DbType.Int32, weekNumber);
                    cmd.CreateParameter("@DayOfWeek", DbType.Int32, day.DayOfWeek);
                }).FirstOrDefault();
        }

        public EmployeeStandardWeek RetrieveEmployeeStandardWeek(Guid employeeId, DayOfWeek day, int weekNumber)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeStandardWeek> RetrieveEmployeeStandardWeek(Guid employeeId, int weekNumber)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every week of the standard working weeks of the group's employees.
        /// </summary>
        public IEnumerable<EmployeeStandardWeek> RetrieveEmployeeStandardWeek(Guid groupId, DateTime weekending)
        {
            return RetrieveStandardDays("SELECT " + "ESW".ColumnSelectList(StandardWeekColumns) + @" FROM EmployeeStandardWeek ESW
                                         INNER JOIN Employee E ON E.Id = ESW.EmployeeId
                                         WHERE E.GroupId=@GroupId
                                         ORDER BY ESW.EmployeeId, ESW.WeekNumber, ESW.DayOfWeek",
                cmd => cmd.CreateParameter("@GroupId", DbType.Guid, groupId));
        }
        #endregion

        #region public calendars
        /// <summary>
        /// The calendar's own public day on the date, or null.
        /// </summary>
        public CalendarPublic RetrievePublicCalendar(Calendar calendar, DateTime day)
        {
            return RetrievePublicDays(calendar.Id, day, day).FirstOrDefault();
        }

        /// <summary>
        /// The calendar's own public days from startDate to endDate, by date.
        /// </summary>
        public IEnumerable<CalendarPublic> RetrievePublicCalendar(Calendar calendar, DateTime startDate, DateTime endDate)
        {
            return RetrievePublicDays(calendar.Id, startDate, endDate);
        }

        public IEnumerable<CalendarPublic> RetrievePublicCalendar(Calendar calendar)
        {
            throw new NotSupportedException();
        }

        public PublicDayType RetrievePublicHolidayType(Calendar calendar, DateTime calendarDate)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps the day in the calendar, in place of the one the calendar has on its date.
        /// </summary>
        public void CreatePublicCalendar(Calendar calendar, CalendarPublic day)
        {
            if (day.Id == Guid.Empty)
            {
                day.Id = Guid.NewGuid().ToComb();
            }

            this.Execute(@"MERGE INTO CalendarPublic AS Target
                      USING (VALUES (@CalendarId, @CalendarDate)) AS Source(CalendarId, CalendarDate)
                      ON Target.CalendarId = Source.CalendarId AND Target.CalendarDate = Source.CalendarDate
                      WHEN MATCHED THEN
                          UPDATE SET Target.DayTypeCode = @DayTypeCode, Target.Description = @Description,
                                     Target.StartTime = @StartTime, Target.EndTime = @EndTime,
                                     Target.UpdateNumber = Target.UpdateNumber + 1
                      WHEN NOT MATCHED THEN
                          INSERT (Id, CalendarId, CalendarDate, DayTypeCode, Description, StartTime, EndTime)
                          VALUES (@Id, Source.CalendarId, Source.CalendarDate, @DayTypeCode, @Description, @StartTime, @EndTime);",
                cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, day.Id);
                    cmd.CreateParameter("@CalendarId", DbType.Guid, calendar.Id);
                    cmd.CreateParameter("@CalendarDate", DbType.Date, day.CalendarDate.Date);
                    cmd.CreateParameter("@DayTypeCode", DbType.Int32, day.DayTypeCode);
                    cmd.CreateParameter("@Description", DbType.String, day.Description);
                    cmd.CreateParameter("@StartTime", DbType.Int32, day.StartTime);
                    cmd.CreateParameter("@EndTime", DbType.Int32, day.EndTime);
                });
        }

        public void DeletePublicCalendar(Calendar calendar, DateTime date)
        {
            this.Execute("DELETE FROM CalendarPublic WHERE CalendarId=@CalendarId AND CalendarDate=@CalendarDate", cmd =>
            {
                cmd.CreateParameter("@CalendarId", DbType.Guid, calendar.Id);
                cmd.CreateParameter("@CalendarDate", DbType.Date, date.Date);
            });
        }

        public void DeleteEmployeeCalendar(DateTime calendarDate, Guid employeeId)
        {
            this.Execute("DELETE FROM CalendarEmployee WHERE EmployeeId=@EmployeeId AND CalendarDate=@CalendarDate", cmd =>
            {
                cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                cmd.CreateParameter("@CalendarDate", DbType.Date, calendarDate.Date);
            });
        }

        public void DeleteEmployeeCalendar(DateTime calendarDate, Employee employee, int normalDayTypeCode)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeCalendar(DateTime startDate, DateTime endDate, Guid employeeId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps the calendar day in place of the one the employee has on its date; a day without a
        /// standard week category keeps the category that the employee's day had.
        /// </summary>
        public void UpdateInsertEmployeeCalendar(CalendarEmployee calendar)
        {
            if (calendar.Id == Guid.Empty)
            {
                calendar.Id = Guid.NewGuid().ToComb();
            }

            Leave leave = calendar.NotAvailable;
            this.Execute(@"MERGE INTO CalendarEmployee AS Target
                      USING (VALUES (@EmployeeId, @CalendarDate)) AS Source(EmployeeId, CalendarDate)
                      ON Target.EmployeeId = Source.EmployeeId AND Target.CalendarDate = Source.CalendarDate
                      WHEN MATCHED THEN
                          UPDATE SET Target.DayTypeId = @DayTypeId, Target.IsFullDay = @IsFullDay, Target.StartTime = @StartTime,
                                     Target.EndTime = @EndTime, Target.IsPaid = @IsPaid, Target.IsPaidInAdvance = @IsPaidInAdvance,
                                     Target.IsPaidInWeekending = @IsPaidInWeekending, Target.IsCertificateRequired = @IsCertificateRequired,
                                     Target.AreaId = @AreaId, Target.CategoryId = COALESCE(@CategoryId, Target.CategoryId),
                                     Target.UserComments = @UserComments, Target.Status = @Status, Target.ApprovedBy = @ApprovedBy,
                                     Target.ApprovedDate = @ApprovedDate, Target.ProcessedInWeekending = @ProcessedInWeekending,
                                     Target.LeaveHours = @LeaveHours
                      WHEN NOT MATCHED THEN
                          INSERT (Id, EmployeeId, CalendarDate, DayTypeId, IsFullDay, StartTime, EndTime, IsPaid, IsPaidInAdvance,
                                  IsPaidInWeekending, IsCertificateRequired, AreaId, CategoryId, UserComments, Status, ApprovedBy,
                                  ApprovedDate, ProcessedInWeekending, LeaveHours)
                          VALUES (@Id, Source.EmployeeId, Source.CalendarDate, @DayTypeId, @IsFullDay, @StartTime, @EndTime, @IsPaid,
                                  @IsPaidInAdvance, @IsPaidInWeekending, @IsCertificateRequired, @AreaId, @CategoryId, @UserComments,
                                  @Status, @ApprovedBy, @ApprovedDate, @ProcessedInWeekending, @LeaveHours);",
                cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, calendar.Id);
                    cmd.CreateParameter("@EmployeeId", DbType.Guid, calendar.EmployeeId);
                    cmd.CreateParameter("@CalendarDate", DbType.Date, calendar.CalendarDate.Date);
                    cmd.CreateParameter("@DayTypeId", DbType.Int32, leave.DayType.Id);
                    cmd.CreateParameter("@IsFullDay", DbType.Boolean, leave.IsFullDay);
                    cmd.CreateParameter("@StartTime", DbType.Int32, leave.StartTime);
                    cmd.CreateParameter("@EndTime", DbType.Int32, leave.EndTime);
                    cmd.CreateParameter("@IsPaid", DbType.Boolean, leave.IsPaid);
                    cmd.CreateParameter("@IsPaidInAdvance", DbType.Boolean, leave.IsPaidInAdvance);
                    cmd.CreateParameter("@IsPaidInWeekending", DbType.Date, leave.IsPaidInWeekending.NullIfDefault());
                    cmd.CreateParameter("@IsCertificateRequired", DbType.Boolean, leave.IsCertificateRequired);
                    cmd.CreateParameter("@AreaId", DbType.Guid, leave.Area.Id.NullIfDefault());
                    cmd.CreateParameter("@CategoryId", DbType.Guid, calendar.Category.Id.NullIfDefault());
                    cmd.CreateParameter("@UserComments", DbType.String, calendar.UserComments);
                    cmd.CreateParameter("@Status", DbType.Int32, calendar.Status);
                    cmd.CreateParameter("@ApprovedBy", DbType.Guid, calendar.ApprovedBy == null ? null : calendar.ApprovedBy.Id.NullIfDefault());
                    cmd.CreateParameter("@ApprovedDate", DbType.DateTime, calendar.ApprovedDate.NullIfDefault());
                    cmd.CreateParameter("@ProcessedInWeekending", DbType.Date, calendar.ProcessedInWeekending.NullIfDefault());
                    cmd.CreateParameter("@LeaveHours", DbType.Decimal, calendar.LeaveHours);
                });
        }

        public void CreateStandardWeek(Guid employeeId, EmployeeStandardWeek employeeStandardWeek)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The employees of the group whose calendar has the standard week (a day with a category)
        /// in the week ending on weekending.
        /// </summary>
        public IEnumerable<Guid> RetrieveValidCalendarEmployees(Guid groupId, DateTime weekending)
        {
            return RetrieveIds(@"SELECT DISTINCT CE.EmployeeId FROM CalendarEmployee CE
                                 INNER JOIN Employee E ON E.Id = CE.EmployeeId
                                 WHERE E.GroupId=@GroupId AND CE.CategoryId IS NOT NULL AND CE.CalendarDate BETWEEN @StartDate AND @Weekending",
                cmd =>
                {
                    cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                    cmd.CreateParameter("@StartDate", DbType.Date, weekending.Date.AddDays(-6));
                    cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                });
        }

        /// <summary>
        /// Replaces the employee's standard working week with the given days.
        /// </summary>
        public void CreateStandardWeek(Guid employeeId, IEnumerable<EmployeeStandardWeek> employeeStandardWeek)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                DeleteStandardWeek(employeeId);
                foreach (EmployeeStandardWeek day in employeeStandardWeek)
                {
                    this.Execute(@"INSERT INTO EmployeeStandardWeek (EmployeeId, WeekNumber, DayOfWeek, CategoryId)
                              VALUES (@EmployeeId, @WeekNumber, @DayOfWeek, @CategoryId)", cmd =>
                    {
                        cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                        cmd.CreateParameter("@WeekNumber", DbType.Int32, day.WeekNumber);
                        cmd.CreateParameter("@DayOfWeek", DbType.Int32, day.DayOfWeek);
                        cmd.CreateParameter("@CategoryId", DbType.Guid, day.Category.Id.NullIfDefault());
                    });
                }

                scope.Complete();
            }
        }

        public void DeleteStandardWeek(Guid employeeId)
        {
            this.Execute("DELETE FROM EmployeeStandardWeek WHERE EmployeeId=@EmployeeId", cmd =>
                cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId));
        }
        #endregion

        #region calendars
        public IEnumerable<Calendar> RetrieveCalendarList()
        {
            return RetrieveCalendarList(CalendarType.All);
        }

        /// <summary>
        /// The calendar with the calendars below it (their children in turn), or null.
        /// </summary>
        public Calendar RetrieveCalendarHierarchy(Guid id)
        {
            List<Calendar> calendars = RetrieveCalendars(string.Empty, cmd => { });
            foreach (Calendar calendar in calendars)
            {
                foreach (Calendar child in calendars.Where(o => o.SuperCalendarId == calendar.Id))
                {
                    calendar.Children.Add(child);
                }
            }

            return calendars.Find(o => o.Id == id);
        }

        /// <summary>
        /// Whether an employee has the calendar as their public holiday calendar.
        /// </summary>
        public bool IsCalendarLinked(Calendar calendar)
        {
            return Convert.ToInt32(this.Scalar("SELECT COUNT(*) FROM Employee WHERE CalendarId=@Id", cmd =>
                cmd.CreateParameter("@Id", DbType.Guid, calendar.Id)), CultureInfo.InvariantCulture) > 0;
        }

        /// <summary>
        /// The calendars at the top of their tree (below no other calendar).
        /// </summary>
        public IEnumerable<Calendar> RetrieveBaseCalendarList()
        {
            return RetrieveCalendarList(CalendarType.Base);
        }

        public IEnumerable<Calendar> RetrieveDerivedCalendarList()
        {
            throw new NotSupportedException();
        }

        public void CreateCalendar(Calendar calendar)
        {
            if (calendar.Id == Guid.Empty)
            {
                calendar.Id = Guid.NewGuid().ToComb();
            }

            this.Execute("INSERT INTO Calendar (Id, Description, SuperCalendarId) VALUES (@Id, @Description, @SuperCalendarId)", cmd =>
            {
                cmd.CreateParameter("@Id", DbType.Guid, calendar.Id);
                cmd.CreateParameter("@Description", DbType.String, calendar.Description);
                cmd.CreateParameter("@SuperCalendarId", DbType.Guid, calendar.SuperCalendarId.NullIfDefault());
            });
        }

        public void UpdateCalendar(Guid id, Calendar calendar)
        {
            this.Execute("UPDATE Calendar SET Description=@Description, SuperCalendarId=@SuperCalendarId WHERE Id=@Id", cmd =>
            {
                cmd.CreateParameter("@Id", DbType.Guid, id);
                cmd.CreateParameter("@Description", DbType.String, calendar.Description);
                cmd.CreateParameter("@SuperCalendarId", DbType.Guid, calendar.SuperCalendarId.NullIfDefault());
            });
        }

        /// <summary>
        /// Deletes the calendar with its public days.
        /// </summary>
        public void DeleteCalendar(Guid id)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                this.Execute("DELETE FROM CalendarPublic WHERE CalendarId=@Id", cmd => cmd.CreateParameter("@Id", DbType.Guid, id));
                this.Execute("DELETE FROM Calendar WHERE Id=@Id", cmd => cmd.CreateParameter("@Id", DbType.Guid, id));
                scope.Complete();
            }
        }

        public Calendar RetrieveCalendar(Guid id)
        {
            return RetrieveCalendars("WHERE Id=@Id", cmd => cmd.CreateParameter("@Id", DbType.Guid, id)).FirstOrDefault();
        }

        public Calendar RetrieveCalendar(string description)
        {
            return RetrieveCalendars("WHERE Description=@Description", cmd => cmd.CreateParameter("@Description", DbType.String, description)).FirstOrDefault();
        }
        #endregion
    }
}
