using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Users of the program in table SecUser, with the row reader that other managers use when they
    /// join SecUser. The departments a user with area security may see are in SecUserDepartment, the
    /// areas the user is notified about in SecUserNotificationArea.
    /// </summary>
    public class SecurityUserDbManager : BaseDBManager, ISecurityUserManager
    {
        public static readonly string[] Columns = new string[] { "Id", "UserName", "Password",
            "SecUserGroupId", "AreaSecurity", "Email", "IsActive", "UpdateNumber", "PointOfSaleUserId" };

        public SecurityUserDbManager()
        {
        }

        public SecurityUserDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public static SecurityUser ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            var user = new SecurityUser
            {
                Id = reader.ValueAs<Guid>(mapping["Id"], Guid.Empty),
                UserName = reader.ValueAs<string>(mapping["UserName"], string.Empty),
                Password = reader.ValueAs<string>(mapping["Password"], string.Empty),
                AreaSecurity = reader.ValueAs<bool>(mapping["AreaSecurity"], false),
                Email = reader.ValueAs<string>(mapping["Email"], string.Empty),
                IsActive = reader.ValueAs<bool>(mapping["IsActive"], false),
                UpdateNumber = reader.ValueAs<int>(mapping["UpdateNumber"], 0)
            };
            user.Group.Id = reader.ValueAs<Guid>(mapping["SecUserGroupId"], Guid.Empty);
            user.PointOfSaleUser.Id = reader.ValueAs<Guid>(mapping["PointOfSaleUserId"], Guid.Empty);
            return user;
        }

        public bool IsSupportLoginEnabled { get; set; }

        public IEnumerable<SecurityUser> RetrieveDutyManagers(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SecurityUser> RetrieveNotificationList(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Area> RetrieveUserNotificationAreas(Guid userId)
        {
            return this.ReadList("SELECT " + "a".ColumnSelectList(AreaDbManager.Columns) + @" FROM SecUserNotificationArea n
                                  INNER JOIN Area a ON a.Id = n.AreaId WHERE n.SecUserId=@SecUserId ORDER BY a.Description",
                command => command.CreateParameter("@SecUserId", DbType.Guid, userId), reader => AreaDbManager.ReadCurrentAreaRecord("a", reader));
        }

        public void SetUserNotificationAreas(Guid userId, IEnumerable<Area> list)
        {
            this.Execute("DELETE FROM SecUserNotificationArea WHERE SecUserId=@SecUserId", command => command.CreateParameter("@SecUserId", DbType.Guid, userId));
            foreach (Area area in list)
            {
                this.Execute("INSERT INTO SecUserNotificationArea (SecUserId, AreaId) VALUES (@SecUserId, @AreaId)", command =>
                {
                    command.CreateParameter("@SecUserId", DbType.Guid, userId);
                    command.CreateParameter("@AreaId", DbType.Guid, area.Id);
                });
            }
        }

        public bool HasApprovedLeaveRequests(Guid securityUserId)
        {
            return this.Exists("SELECT 1 FROM EmployeeLeaveRequest WHERE ApproverId=@ApproverId AND ApprovalStatus=@Approved", command =>
            {
                command.CreateParameter("@ApproverId", DbType.Guid, securityUserId);
                command.CreateParameter("@Approved", DbType.Int32, EmployeeLeaveRequestApprovalStatus.Approved);
            });
        }

        public void ResetEmployeeLink(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void LinkToEmployee(Guid securityUserId, Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void AddUserDepartment(Guid id, Guid departmentId)
        {
            this.Execute("INSERT INTO SecUserDepartment (SecUserId, AreaId) VALUES (@SecUserId, @AreaId)", command =>
            {
                command.CreateParameter("@SecUserId", DbType.Guid, id);
                command.CreateParameter("@AreaId", DbType.Guid, departmentId);
            });
        }

        /// <summary>
        /// Adds the user, under a new Id when it has none.
        /// </summary>
        public void Create(SecurityUser user)
        {
            if (user.Id == Guid.Empty)
            {
                user.Id = Guid.NewGuid().ToComb();
            }

            this.Execute(@"INSERT INTO SecUser (Id, UserName, Password, SecUserGroupId, AreaSecurity, Email, IsActive, UpdateNumber, PointOfSaleUserId)
                           VALUES (@Id, @UserName, @Password, @SecUserGroupId, @AreaSecurity, @Email, @IsActive, 0, @PointOfSaleUserId)",
                command => AddParameters(command, user.Id, user));
        }

        private static void AddParameters(DbCommand command, Guid id, SecurityUser user)
        {
            command.CreateParameter("@Id", DbType.Guid, id);
            command.CreateParameter("@UserName", DbType.String, user.UserName);
            command.CreateParameter("@Password", DbType.String, user.Password);
            command.CreateParameter("@SecUserGroupId", DbType.Guid, user.Group.Id);
            command.CreateParameter("@AreaSecurity", DbType.Boolean, user.AreaSecurity);
            command.CreateParameter("@Email", DbType.String, user.Email);
            command.CreateParameter("@IsActive", DbType.Boolean, user.IsActive);
            command.CreateParameter("@PointOfSaleUserId", DbType.Guid, user.PointOfSaleUser.Id.NullIfDefault());
        }

        /// <summary>
        /// Deletes the user with its departments and notification areas.
        /// </summary>
        public void Delete(Guid id)
        {
            RemoveUserDepartments(id);
            this.Execute("DELETE FROM SecUserNotificationArea WHERE SecUserId=@Id", command => command.CreateParameter("@Id", DbType.Guid, id));
            this.Execute("DELETE FROM SecUser WHERE Id=@Id", command => command.CreateParameter("@Id", DbType.Guid, id));
        }

        public void RemoveUserDepartment(Guid id, Guid departmentId)
        {
            throw new NotSupportedException();
        }

        public void RemoveUserDepartments(Guid id)
        {
            this.Execute("DELETE FROM SecUserDepartment WHERE SecUserId=@Id", command => command.CreateParameter("@Id", DbType.Guid, id));
        }

        /// <summary>
        /// The user of that name whose stored password is the salted hash of the one given, or null.
        /// </summary>
        public SecurityUser Retrieve(string userName, string password)
        {
            return RetrieveUser("u.UserName = @UserName AND u.Password = @Password", command =>
            {
                command.CreateParameter("@UserName", DbType.String, userName);
                command.CreateParameter("@Password", DbType.String, (password ?? string.Empty).MD5(SecurityUser.PasswordSalt));
            });
        }

        public SecurityUser Retrieve(Guid id)
        {
            return RetrieveUser("u.Id = @Id", command => command.CreateParameter("@Id", DbType.Guid, id));
        }

        /// <summary>
        /// Reads the first user that the condition selects, with its security group and access key.
        /// </summary>
        private SecurityUser RetrieveUser(string condition, Action<DbCommand> addParameters)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = "SELECT " + "u".ColumnSelectList(Columns) + @", g.Description AS GroupDescription, g.AccessKey AS GroupAccessKey
                                            FROM SecUser u LEFT JOIN SecUserGroup g ON g.Id = u.SecUserGroupId
                                            WHERE " + condition;
                    addParameters(command);
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return null;
                        }

                        SecurityUser user = ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, "u", Columns));
                        user.Group.Description = reader.ValueAs<string>(reader.GetOrdinal("GroupDescription"), string.Empty);
                        user.Group.AccessKey = reader.ValueAs<byte[]>(reader.GetOrdinal("GroupAccessKey"), new byte[0]);
                        return user;
                    }
                }
            }
        }

        private List<SecurityUser> RetrieveUsers(string condition, Action<DbCommand> addParameters)
        {
            DatabaseOrdinalMapping mapping = null;
            return this.ReadList("SELECT " + "u".ColumnSelectList(Columns) + " FROM SecUser u WHERE " + condition + " ORDER BY u.UserName", addParameters,
                reader => ReadCurrentRow(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, "u", Columns))));
        }

        public SecurityUser RetrieveByPointOfSaleId(Guid id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The user linked to the point of sale user with that point of sale number, or null.
        /// </summary>
        public SecurityUser RetrieveByPointOfSaleUserId(int userId)
        {
            return RetrieveUsers("u.PointOfSaleUserId IN (SELECT Id FROM ifPointOfSaleUser WHERE UserId=@UserId)",
                command => command.CreateParameter("@UserId", DbType.Int32, userId)).FirstOrDefault();
        }

        /// <summary>
        /// The users of the security group; only the active ones unless showAll.
        /// </summary>
        public IEnumerable<SecurityUser> RetrieveInGroup(Guid groupId, bool showAll)
        {
            return RetrieveUsers("u.SecUserGroupId=@GroupId AND (u.IsActive=1 OR @ShowAll=1)", command =>
            {
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
                command.CreateParameter("@ShowAll", DbType.Boolean, showAll);
            });
        }

        public IEnumerable<SecurityUser> RetrieveInGroup(Guid groupId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The employees whose default area the user may see (all of them without area security).
        /// </summary>
        public IEnumerable<Guid> RetrieveReportUsers(Guid securityUserId)
        {
            return this.ReadList("SELECT Id FROM Employee WHERE DefaultAreaId IN (SELECT AreaId FROM dbo.UserDepartments(@UserId))",
                command => command.CreateParameter("@UserId", DbType.Guid, securityUserId), reader => DBUtilities.ValueAsUniqueIdentifier(reader, "Id"));
        }

        public IEnumerable<Guid> RetrieveUserDepartments(Guid siteId,Guid employeeId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The departments the user (employeeId is the user's Id) may see.
        /// </summary>
        public IEnumerable<Guid> RetrieveUserDepartments(Guid employeeId)
        {
            return this.ReadList("SELECT AreaId FROM SecUserDepartment WHERE SecUserId=@SecUserId",
                command => command.CreateParameter("@SecUserId", DbType.Guid, employeeId), reader => DBUtilities.ValueAsUniqueIdentifier(reader, "AreaId"));
        }

        /// <summary>
        /// Saves the user's details (the password as given, already salted and hashed); its
        /// UpdateNumber counts the changes.
        /// </summary>
        public void Update(Guid id, SecurityUser user)
        {
            this.Execute(@"UPDATE SecUser SET UserName=@UserName, Password=@Password, SecUserGroupId=@SecUserGroupId, AreaSecurity=@AreaSecurity,
                           Email=@Email, IsActive=@IsActive, PointOfSaleUserId=@PointOfSaleUserId, UpdateNumber=UpdateNumber+1 WHERE Id=@Id",
                command => AddParameters(command, id, user));
        }

        /// <summary>
        /// Sets the user's password, given already salted and hashed.
        /// </summary>
        public void Update(Guid id, string newPassword)
        {
            this.Execute("UPDATE SecUser SET Password=@Password, UpdateNumber=UpdateNumber+1 WHERE Id=@Id", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, id);
                command.CreateParameter("@Password", DbType.String, newPassword);
            });
        }

        public bool Exists(string userName)
        {
            return this.Exists("SELECT 1 FROM SecUser WHERE UserName=@UserName", command => command.CreateParameter("@UserName", DbType.String, userName));
        }

        public IEnumerable<SecurityUser> RetrieveList()
        {
            return RetrieveUsers("1=1", null);
        }

        /// <summary>
        /// The users that the employee may be linked to: those no other employee is linked to.
        /// </summary>
        public IEnumerable<SecurityUser> RetrieveList(Guid employeeId)
        {
            return RetrieveUsers("u.Id NOT IN (SELECT SecUserId FROM Employee WHERE Id<>@EmployeeId AND SecUserId IS NOT NULL)",
                command => command.CreateParameter("@EmployeeId", DbType.Guid, employeeId));
        }

        public IEnumerable<Guid> RetrieveLinkedEmployeeIds()
        {
            throw new NotSupportedException();
        }

        public SecurityUser RetrieveFromPayrollNumber(string payrollNumber, int applicationId)
        {
            throw new NotSupportedException();
        }
    }
}
