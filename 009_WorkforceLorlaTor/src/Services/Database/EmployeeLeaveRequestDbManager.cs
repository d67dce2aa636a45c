using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Employees' leave requests in table EmployeeLeaveRequest, with their approval: who decided
    /// (ApproverId, a security user), when, and a denial's reason.
    /// </summary>
    public class EmployeeLeaveRequestDbManager : BaseDBManager, IEmployeeLeaveRequestManager
    {
        public static readonly string[] Columns = new string[] { "Id", "GroupId", "EmployeeId", "DayTypeId",
            "ApprovalStatus", "RequestedDateTime", "ApprovalDateTime", "FromDateTime", "ToDateTime",
            "StartTime", "EndTime", "RequestReason", "DenialReason", "ApproverId", "IsCancellation" };

        public EmployeeLeaveRequestDbManager()
        {
        }

        public EmployeeLeaveRequestDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads a request selected as "r" with its employee ("e", and e.WorkTypeId AS eWorkTypeId),
        /// its day type ("d") and its approver's ApproverUserName.
        /// </summary>
        public static EmployeeLeaveRequest ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            var request = new EmployeeLeaveRequest
            {
                Id = reader.ValueAs<Guid>(mapping["Id"], Guid.Empty),
                GroupId = reader.ValueAs<Guid>(mapping["GroupId"], Guid.Empty),
                ApprovalStatus = (EmployeeLeaveRequestApprovalStatus)reader.ValueAs<int>(mapping["ApprovalStatus"], 0),
                RequestedDateTime = reader.ValueAs<DateTime>(mapping["RequestedDateTime"], DateTime.MinValue),
                ApprovalDateTime = reader.ValueAs<DateTime>(mapping["ApprovalDateTime"], DateTime.MinValue),
                FromDateTime = reader.ValueAs<DateTime>(mapping["FromDateTime"], DateTime.MinValue),
                ToDateTime = reader.ValueAs<DateTime>(mapping["ToDateTime"], DateTime.MinValue),
                StartTime = reader.ValueAs<int>(mapping["StartTime"], 0),
                EndTime = reader.ValueAs<int>(mapping["EndTime"], 0),
                RequestReason = reader.ValueAs<string>(mapping["RequestReason"], string.Empty),
                DenialReason = reader.ValueAs<string>(mapping["DenialReason"], string.Empty),
                IsCancellation = reader.ValueAs<bool>(mapping["IsCancellation"], false)
            };

            request.Employee = EmployeeDbManager.ReadCurrentDBEmployee("e", reader);
            request.Employee.WorkType.Id = DBUtilities.ValueAsInt(reader, "eWorkTypeId");
            request.DayType = DayTypeDbManager.ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, "d", DayTypeDbManager.Columns));
            Guid approverId = reader.ValueAs<Guid>(mapping["ApproverId"], Guid.Empty);
            if (approverId != Guid.Empty)
            {
                request.Approver = new SecurityUser(approverId, DBUtilities.ValueAsString(reader, "ApproverUserName"), false);
            }

            return request;
        }

        public bool IsAnyUnapprovedLeaveRequest(Guid securityUserId, Guid groupId)
        {
            throw new NotSupportedException();
        }

        public void Delete(EmployeeLeaveRequest request)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid id, Guid groupId)
        {
            throw new NotSupportedException();
        }

        public EmployeeLeaveRequest Retrieve(Guid id, Guid groupId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeLeaveRequest> RetrieveList(Guid groupId, Employee employee, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeLeaveRequest> RetrieveList(Guid groupId, SecurityUser securityUser, EmployeeLeaveRequestApprovalStatus status)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The group's requests of the employees whose default area the user may see
        /// (dbo.UserDepartments), oldest first.
        /// </summary>
        public IEnumerable<EmployeeLeaveRequest> RetrieveList(Guid groupId, SecurityUser securityUser)
        {
            var list = new List<EmployeeLeaveRequest>();
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT " + "r".ColumnSelectList(Columns) + ", " + "e".ColumnSelectList(EmployeeDbManager.Columns)
                                          + ", e.WorkTypeId AS eWorkTypeId, " + "d".ColumnSelectList(DayTypeDbManager.Columns)
                                          + @", u.UserName AS ApproverUserName
                                            FROM EmployeeLeaveRequest r
                                            INNER JOIN Employee e ON e.Id = r.EmployeeId
                                            INNER JOIN dbo.UserDepartments(@UserId) ud ON e.DefaultAreaId = ud.AreaId
                                            LEFT JOIN DayType d ON d.Id = r.DayTypeId
                                            LEFT JOIN SecUser u ON u.Id = r.ApproverId
                                            WHERE r.GroupId=@GroupId
                                            ORDER BY r.RequestedDateTime";
                        cmd.CreateParameter("@UserId", DbType.Guid, securityUser.Id);
                        cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            var mapping = new DatabaseOrdinalMapping(reader, "r", Columns);
                            while (reader.Read())
                            {
                                list.Add(ReadCurrentRow(reader, mapping));
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return list;
        }

        public IEnumerable<EmployeeLeaveRequest> RetrieveList(Guid groupId, Employee employee)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Inserts a new request (empty Id) or writes the type, approval and reasons of an existing one.
        /// </summary>
        public void Save(EmployeeLeaveRequest request)
        {
            if (request.Id == Guid.Empty)
            {
                Insert(request);
            }
            else
            {
                Update(request);
            }
        }

        private void Insert(EmployeeLeaveRequest request)
        {
            request.Id = Guid.NewGuid().ToComb();
            this.Execute(@"INSERT INTO EmployeeLeaveRequest (
                                                Id, GroupId, EmployeeId, DayTypeId, ApprovalStatus, RequestedDateTime, ApprovalDateTime,
                                                FromDateTime, ToDateTime, StartTime, EndTime, RequestReason, DenialReason, ApproverId, IsCancellation
                                            ) VALUES (
                                                @Id, @GroupId, @EmployeeId, @DayTypeId, @ApprovalStatus, @RequestedDateTime, @ApprovalDateTime,
                                                @FromDateTime, @ToDateTime, @StartTime, @EndTime, @RequestReason, @DenialReason, @ApproverId, @IsCancellation
                                            )", cmd => AddParameters(cmd, request));
        }

        private void Update(EmployeeLeaveRequest request)
        {
            this.Execute(@"UPDATE EmployeeLeaveRequest SET
                                                EmployeeId=@EmployeeId, DayTypeId=@DayTypeId, ApprovalStatus=@ApprovalStatus,
                                                RequestedDateTime=@RequestedDateTime, ApprovalDateTime=@ApprovalDateTime,
                                                FromDateTime=@FromDateTime, ToDateTime=@ToDateTime, StartTime=@StartTime, EndTime=@EndTime,
                                                RequestReason=@RequestReason, DenialReason=@DenialReason, ApproverId=@ApproverId,
                                                IsCancellation=@IsCancellation
                                            WHERE Id=@Id AND GroupId=@GroupId", cmd => AddParameters(cmd, request));
        }

        private static void AddParameters(DbCommand cmd, EmployeeLeaveRequest request)
        {
            cmd.CreateParameter("@Id", DbType.Guid, request.Id);
            cmd.CreateParameter("@GroupId", DbType.Guid, request.GroupId);
            cmd.CreateParameter("@EmployeeId", DbType.Guid, request.Employee.Id);
            cmd.CreateParameter("@DayTypeId", DbType.Int32, request.DayType.Id);
            cmd.CreateParameter("@ApprovalStatus", DbType.Int32, request.ApprovalStatus);
            cmd.CreateParameter("@RequestedDateTime", DbType.DateTime, request.RequestedDateTime.NullIfDefault(DateTime.MinValue));
            cmd.CreateParameter("@ApprovalDateTime", DbType.DateTime, request.ApprovalDateTime.NullIfDefault(DateTime.MinValue));
            cmd.CreateParameter("@FromDateTime", DbType.DateTime, request.FromDateTime.NullIfDefault(DateTime.MinValue));
            cmd.CreateParameter("@ToDateTime", DbType.DateTime, request.ToDateTime.NullIfDefault(DateTime.MinValue));
            cmd.CreateParameter("@StartTime", DbType.Int32, request.StartTime);
            cmd.CreateParameter("@EndTime", DbType.Int32, request.EndTime);
            cmd.CreateParameter("@RequestReason", DbType.String, request.RequestReason);
            cmd.CreateParameter("@DenialReason", DbType.String, request.DenialReason);
            cmd.CreateParameter("@ApproverId", DbType.Guid, request.Approver == null ? null : request.Approver.Id.NullIfDefault());
            cmd.CreateParameter("@IsCancellation", DbType.Boolean, request.IsCancellation);
        }
    }
}
