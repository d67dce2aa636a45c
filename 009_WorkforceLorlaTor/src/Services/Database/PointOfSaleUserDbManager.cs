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
    /// The point of sale's users as imported into table ifPointOfSaleUser; an employee or a security
    /// user is linked to one by its PointOfSaleUserId.
    /// </summary>
    public class PointOfSaleUserDbManager : BaseDBManager, IPointOfSaleUserManager
    {
        public static readonly string[] Columns = { "Id", "UserId", "ShortName", "IsRemoved" };

        public PointOfSaleUserDbManager()
        { }

        public PointOfSaleUserDbManager(string connectionString)
            : base(connectionString)
        { }

        public static PointOfSaleUser ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new PointOfSaleUser
            {
                Id = reader.ValueAs<Guid>(mapping["Id"], Guid.Empty),
                UserId = reader.ValueAs<int>(mapping["UserId"], 0),
                ShortName = reader.ValueAs<string>(mapping["ShortName"], string.Empty),
                IsRemoved = reader.ValueAs<bool>(mapping["IsRemoved"], false)
            };
        }

        public SecurityUser SecurityUserFromPointOfSaleUserId(int solvevioUserId)
        {
            throw new NotSupportedException();
        }

        public void Create(PointOfSaleUser user)
        {
            user.Id = Guid.NewGuid().ToComb();
            this.Execute("INSERT INTO ifPointOfSaleUser (Id,UserId,ShortName,IsRemoved) VALUES (@Id,@UserId,@ShortName,@IsRemoved)", com =>
            {
                DBUtilities.CreateParameter(com, "@Id", DbType.Guid, user.Id);
                DBUtilities.CreateParameter(com, "@UserId", DbType.Int32, user.UserId);
                DBUtilities.CreateParameter(com, "@ShortName", DbType.String, user.ShortName);
                DBUtilities.CreateParameter(com, "@IsRemoved", DbType.Boolean, user.IsRemoved);
            });
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public void Update(Guid id, PointOfSaleUser user)
        {
            this.Execute("UPDATE ifPointOfSaleUser SET UserId=@UserId,ShortName=@ShortName,IsRemoved=@IsRemoved WHERE Id=@Id", com =>
            {
                DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);
                DBUtilities.CreateParameter(com, "@UserId", DbType.Int32, user.UserId);
                DBUtilities.CreateParameter(com, "@ShortName", DbType.String, user.ShortName);
                DBUtilities.CreateParameter(com, "@IsRemoved", DbType.Boolean, user.IsRemoved);
            });
            user.Id = id;
        }

        public PointOfSaleUser Retrieve(Guid id)
        {
            foreach (PointOfSaleUser user in RetrieveUsers("p.Id=@Id", com => DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id)))
            {
                return user;
            }

            return null;
        }

        public PointOfSaleUser Retrieve(int userId)
        {
            foreach (PointOfSaleUser user in RetrieveUsers("p.UserId=@UserId", com => DBUtilities.CreateParameter(com, "@UserId", DbType.Int32, userId)))
            {
                return user;
            }

            return null;
        }

        public IEnumerable<PointOfSaleUser> RetrieveList()
        {
            return RetrieveUsers(null, com => { });
        }

        public IEnumerable<PointOfSaleUser> RetrieveUnlinkedToEmployeeList()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<PointOfSaleUser> RetrieveUnlinkedToSecurityUserList()
        {
            return RetrieveUsers("p.Id NOT IN (SELECT PointOfSaleUserId FROM SecUser WHERE PointOfSaleUserId IS NOT NULL)", com => { });
        }

        public Guid SolvevioSiteIdToWorkforceGroupId(int siteId)
        {
            return this.ReadList(@"SELECT TOP 1 A.GroupId FROM Area A
                                            INNER JOIN ifRevenueSite S ON A.RevenueSiteId = S.Id
                                            WHERE S.SiteId = @SiteId AND A.GroupId IS NOT NULL",
                com => DBUtilities.CreateParameter(com, "@SiteId", DbType.Int32, siteId),
                reader => DBUtilities.ValueAsUniqueIdentifier(reader, "GroupId")).FirstOrDefault();
        }

        public PointOfSaleUser RetrieveFromEmployeeId(Guid employeeId)
        {
            foreach (PointOfSaleUser user in RetrieveUsers("p.Id IN (SELECT PointOfSaleUserId FROM Employee WHERE Id=@EmployeeId)",
                com => DBUtilities.CreateParameter(com, "@EmployeeId", DbType.Guid, employeeId)))
            {
                return user;
            }

            return null;
        }

        public Guid RetrieveLinkedEmployeeIdFromPOSId(Guid posId)
        {
            return this.ReadList("SELECT TOP 1 Id FROM Employee WHERE PointOfSaleUserId=@PointOfSaleUserId",
                com => DBUtilities.CreateParameter(com, "@PointOfSaleUserId", DbType.Guid, posId),
                reader => DBUtilities.ValueAsUniqueIdentifier(reader, "Id")).FirstOrDefault();
        }

        /// <summary>
        /// The users that the condition (on ifPointOfSaleUser p) selects; all of them without one.
        /// </summary>
        private IEnumerable<PointOfSaleUser> RetrieveUsers(string condition, Action<DbCommand> addParameters)
        {
            return this.ReadList("SELECT " + StringUtilities.ColumnSelectList("p", Columns) + " FROM ifPointOfSaleUser p" + (condition != null ? " WHERE " + condition : string.Empty),
                addParameters, reader => new DatabaseOrdinalMapping(reader, "p", Columns), ReadCurrentRow);
        }
    }
}
