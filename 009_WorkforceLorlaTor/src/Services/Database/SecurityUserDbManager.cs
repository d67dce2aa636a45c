using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Users of the program in table SecUser. So far only the row reader that other managers use
    /// when they join SecUser; the manager methods come with the screens that use them.
    /// </summary>
    public class SecurityUserDbManager : BaseDBManager, ISecurityUserManager
    {
        public static readonly string[] Columns = new string[] { "Id", "UserName", "Password",
            "SecUserGroupId", "AreaSecurity", "Email", "IsActive", "UpdateNumber" };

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
            throw new NotSupportedException();
        }

        public void SetUserNotificationAreas(Guid userId, IEnumerable<Area> list)
        {
            throw new NotSupportedException();
        }

        public bool HasApprovedLeaveRequests(Guid securityUserId)
        {
            throw new NotSupportedException();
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
            throw new NotSupportedException();
        }

        public void Create(SecurityUser user)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = @"INSERT INTO SecUser (Id, UserName, Password, SecUserGroupId, AreaSecurity, Email, IsActive, UpdateNumber)
                                            VALUES (@Id, @UserName, @Password, @SecUserGroupId, @AreaSecurity, @Email, @IsActive, 0)";
                    command.CreateParameter("@Id", DbType.Guid, user.Id);
                    command.CreateParameter("@UserName", DbType.String, user.UserName);
                    command.CreateParameter("@Password", DbType.String, user.Password);
                    command.CreateParameter("@SecUserGroupId", DbType.Guid, user.Group.Id);
                    command.CreateParameter("@AreaSecurity", DbType.Boolean, user.AreaSecurity);
                    command.CreateParameter("@Email", DbType.String, user.Email);
                    command.CreateParameter("@IsActive", DbType.Boolean, user.IsActive);
                    command.ExecuteNonQuery();
                }
            }
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public void RemoveUserDepartment(Guid id, Guid departmentId)
        {
            throw new NotSupportedException();
        }

        public void RemoveUserDepartments(Guid id)
        {
            throw new NotSupportedException();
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

        public SecurityUser RetrieveByPointOfSaleId(Guid id)
        {
            throw new NotSupportedException();
        }

        public SecurityUser RetrieveByPointOfSaleUserId(int userId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SecurityUser> RetrieveInGroup(Guid groupId, bool showAll)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SecurityUser> RetrieveInGroup(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Guid> RetrieveReportUsers(Guid securityUserId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Guid> RetrieveUserDepartments(Guid siteId,Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Guid> RetrieveUserDepartments(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void Update(Guid id, SecurityUser user)
        {
            throw new NotSupportedException();
        }

        public void Update(Guid id, string newPassword)
        {
            throw new NotSupportedException();
        }

        public bool Exists(string userName)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SecurityUser> RetrieveList()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SecurityUser> RetrieveList(Guid employeeId)
        {
            throw new NotSupportedException();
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
