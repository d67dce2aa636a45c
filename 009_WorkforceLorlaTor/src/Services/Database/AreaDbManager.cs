using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Groups, sites and departments in table Area: the record reader that other managers use when
    /// they join Area, and the manager methods that the screens use so far (the rest come with theirs).
    /// </summary>
    public class AreaDbManager : BaseDBManager, IAreaManager
    {
        public static readonly string[] Columns = new string[] { "Id", "SiteId", "SuperAreaId", "GroupId",
            "Description", "ADesc", "IsActive" };

        public AreaDbManager()
        {
        }

        public AreaDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads the Area columns selected with ColumnSelectList(prefix, Columns).
        /// </summary>
        public static Area ReadCurrentAreaRecord(string prefix, DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            return new Area
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "Id"),
                SiteId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "SiteId"),
                SuperAreaId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "SuperAreaId"),
                GroupId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "GroupId"),
                Description = DBUtilities.ValueAsString(reader, prefix + "Description"),
                Abbreviation = DBUtilities.ValueAsString(reader, prefix + "ADesc"),
                IsActive = DBUtilities.ValueAsBoolean(reader, prefix + "IsActive")
            };
        }

        public bool IsReadSiteTargetEnabled { get; set; }

        public RENDALOR.Configuration.IConfiguration RetrieveConfiguration(Guid groupId, string name)
        {
            throw new NotSupportedException();
        }

        public void SetSecurityUser(SecurityUser securityUser)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Guid> PopulateChildren(Guid siteId, IEnumerable<Guid> input)
        {
            throw new NotSupportedException();
        }

        public decimal RevenueForDay(Guid siteId, Guid areaId, DateTime date, bool isEstimated)
        {
            throw new NotSupportedException();
        }

        public Area Lookup(int siteId, int locationNumber)
        {
            throw new NotSupportedException();
        }

        public Area Lookup(int siteId)
        {
            throw new NotSupportedException();
        }

        public void SetRevenueSite(Guid siteId, Guid revenueSiteId)
        {
            throw new NotSupportedException();
        }

        public void SetRevenueLocation(Guid id, Guid revenueLocationId)
        {
            throw new NotSupportedException();
        }

        public bool HasCompletedRosterInSite(Guid siteId)
        {
            throw new NotSupportedException();
        }

        public bool HasEmployeeAreas(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public bool HasCompletedRoster(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public bool Exists(Guid siteId, String areaName)
        {
            throw new NotSupportedException();
        }

        public void AddAreaEmployeeType(Guid areaId, EmployeeType employeeType)
        {
            throw new NotSupportedException();
        }

        public void RemoveAreaEmployeeType(Guid areaId, EmployeeType employeeType)
        {
            throw new NotSupportedException();
        }

        public void RemoveAreaEmployeeType(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeType> RetrieveEmployeeTypes(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public Collection<RevenueStream> RetrieveAreaRevenueStreams(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public void AddAreaRevenueStream(Guid areaId, RevenueStream revenueStream)
        {
            throw new NotSupportedException();
        }

        public void RemoveAreaRevenueStream(Guid areaId, RevenueStream revenueStream)
        {
            throw new NotSupportedException();
        }

        public void RemoveAreaRevenueStream(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public void Create(Area area)
        {
            throw new NotSupportedException();
        }

        public void CreateGroup(Area area)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid siteId, string name)
        {
            throw new NotSupportedException();
        }

        public void Delete(Area area)
        {
            throw new NotSupportedException();
        }

        public Area RetrieveSite(Guid id)
        {
            throw new NotSupportedException();
        }

        public Collection<Area> RetrieveHierachy(Guid groupId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The area of the id, or null.
        /// </summary>
        public Area Retrieve(Guid id)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = "SELECT " + "a".ColumnSelectList(Columns) + ", a.AreaType AS aAreaType FROM Area a WHERE a.Id = @Id";
                    command.CreateParameter("@Id", DbType.Guid, id);
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return null;
                        }

                        Area area = ReadCurrentAreaRecord("a", reader);
                        area.AreaType = (AreaType)reader.ValueAsInt("aAreaType", (int)AreaType.None);
                        return area;
                    }
                }
            }
        }

        public Area Retrieve(Guid siteId, String name)
        {
            throw new NotSupportedException();
        }

        public Collection<Area> RetrieveDepartments(Guid siteId)
        {
            throw new NotSupportedException();
        }

        public Collection<Area> RetrieveActiveAreaList(Guid siteId)
        {
            throw new NotSupportedException();
        }

        public Collection<Area> RetrieveFilteredAreaList(Guid siteId, Predicate<Area> match)
        {
            throw new NotSupportedException();
        }

        public Collection<Area> RetrieveAreaList(Guid siteId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Area> RetrieveAreaListFromParent(Guid parentId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The group's sites (areas of type Site), by description.
        /// </summary>
        public Collection<Area> RetrieveSiteList(Guid groupId)
        {
            var sites = new Collection<Area>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = "SELECT " + "a".ColumnSelectList(Columns) + @" FROM Area a
                                            WHERE a.GroupId = @GroupId AND a.AreaType = @AreaType ORDER BY a.Description";
                    command.CreateParameter("@GroupId", DbType.Guid, groupId);
                    command.CreateParameter("@AreaType", DbType.Int32, (int)AreaType.Site);
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Area site = ReadCurrentAreaRecord("a", reader);
                            site.AreaType = AreaType.Site;
                            sites.Add(site);
                        }
                    }
                }
            }

            return sites;
        }

        /// <summary>
        /// The active groups (areas of type Group), by description.
        /// </summary>
        public Collection<Area> RetrieveGroupList()
        {
            var groups = new Collection<Area>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = "SELECT " + "a".ColumnSelectList(Columns) + @" FROM Area a
                                            WHERE a.AreaType = @AreaType AND a.IsActive = 1 ORDER BY a.Description";
                    command.CreateParameter("@AreaType", DbType.Int32, (int)AreaType.Group);
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Area group = ReadCurrentAreaRecord("a", reader);
                            group.AreaType = AreaType.Group;
                            groups.Add(group);
                        }
                    }
                }
            }

            return groups;
        }

        public void Update(Guid id, Area area)
        {
            throw new NotSupportedException();
        }

        public int RetrieveSiteCount(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public Collection<Area> RetrieveEmployeeAreas(Guid employeeId, Guid groupId)
        {
            throw new NotSupportedException();
        }
    }
}
