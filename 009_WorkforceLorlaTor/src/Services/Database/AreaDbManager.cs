using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Groups, sites and departments in table Area, with the record reader that other managers use
    /// when they join Area. A site is its own SiteId; the areas under it (departments, cost centres)
    /// hang from their SuperAreaId. The employee types an area is limited to are in AreaEmployeeType,
    /// its revenue streams in AreaRevenueStreams.
    /// </summary>
    public class AreaDbManager : BaseDBManager, IAreaManager
    {
        public static readonly string[] Columns = new string[] { "Id", "SiteId", "SuperAreaId", "GroupId",
            "Description", "ADesc", "IsActive", "AreaType", "IsSpecificEmployeeType" };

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
                IsActive = DBUtilities.ValueAsBoolean(reader, prefix + "IsActive"),
                AreaType = reader.ValueAs(reader.GetOrdinal(prefix + "AreaType"), AreaType.Group),
                IsSpecificEmployeeType = DBUtilities.ValueAsBoolean(reader, prefix + "IsSpecificEmployeeType")
            };
        }

        /// <summary>
        /// Whether the areas read carry the start of day, hours and days of operation of their site
        /// target; on unless a caller turns it off.
        /// </summary>
        public bool IsReadSiteTargetEnabled { get; set; } = true;

        /// <summary>
        /// Areas with their revenue site and location and, when IsReadSiteTargetEnabled, their site
        /// target, read with ReadArea.
        /// </summary>
        private string AreaSelect
        {
            get
            {
                return "SELECT " + "a".ColumnSelectList(Columns) + ", " + "rsi".ColumnSelectList(RevenueSiteDbManager.Columns) + ", " +
                    "rl".ColumnSelectList(RevenueLocationDbManager.Columns) + (IsReadSiteTargetEnabled ? ", " + SiteTargetDbReader.Columns : string.Empty) +
                    " FROM Area a LEFT JOIN ifRevenueSite rsi ON rsi.Id = a.RevenueSiteId LEFT JOIN ifRevenueLocation rl ON rl.Id = a.RevenueLocationId" +
                    (IsReadSiteTargetEnabled ? " LEFT JOIN SiteTarget ON SiteTarget.AreaId = a.Id" : string.Empty);
            }
        }

        private Area ReadArea(DbDataReader reader)
        {
            Area area = ReadCurrentAreaRecord("a", reader);
            area.RevenueSite = RevenueSiteDbManager.ReadRevenueSite("rsi", reader);
            area.RevenueLocation = RevenueLocationDbManager.ReadRevenueLocation("rl", reader);
            if (IsReadSiteTargetEnabled)
            {
                SiteTarget target = SiteTargetDbReader.ReadCurrentSiteTargetRecord(reader);
                area.AreaStartOfDay = target.AreaStartOfDay;
                area.AreaEndOfDay = target.AreaStartOfDay.AddMinutes(target.OperationalMinutes);
                area.OperationalMinutes = target.OperationalMinutes;
                area.DaysOfOperation = target.DaysOfOperation;
            }

            return area;
        }

        private Collection<Area> RetrieveAreas(string condition, Action<DbCommand> addParameters)
        {
            return new Collection<Area>(this.ReadList(AreaSelect + " WHERE " + condition + " ORDER BY a.Description", addParameters, ReadArea));
        }

        /// <summary>
        /// Adds to the area, as its children and theirs, the areas of the list that hang from it.
        /// </summary>
        private static void AddChildren(Area parent, IList<Area> areas)
        {
            foreach (Area child in areas.Where(o => o.SuperAreaId == parent.Id && o.Id != parent.Id))
            {
                parent.Children.Add(child);
                AddChildren(child, areas);
            }
        }

        private static Action<DbCommand> IdParameter(string name, Guid id)
        {
            return command => command.CreateParameter(name, DbType.Guid, id);
        }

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

        /// <summary>
        /// The site whose revenue site is the point of sale site, or null.
        /// </summary>
        public Area Lookup(int siteId)
        {
            return RetrieveAreas("rsi.SiteId=@SiteId AND a.Id=a.SiteId", command => command.CreateParameter("@SiteId", DbType.Int32, siteId)).FirstOrDefault();
        }

        public void SetRevenueSite(Guid siteId, Guid revenueSiteId)
        {
            this.Execute("UPDATE Area SET RevenueSiteId=@RevenueSiteId WHERE Id=@Id", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, siteId);
                command.CreateParameter("@RevenueSiteId", DbType.Guid, revenueSiteId.NullIfDefault());
            });
        }

        public void SetRevenueLocation(Guid id, Guid revenueLocationId)
        {
            this.Execute("UPDATE Area SET RevenueLocationId=@RevenueLocationId WHERE Id=@Id", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, id);
                command.CreateParameter("@RevenueLocationId", DbType.Guid, revenueLocationId.NullIfDefault());
            });
        }

        public bool HasCompletedRosterInSite(Guid siteId)
        {
            return this.Exists("SELECT 1 FROM Roster INNER JOIN Area ON Area.Id = Roster.AreaId WHERE Area.SiteId=@Id AND Roster.RosterStatusCodeId=@Completed", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, siteId);
                command.CreateParameter("@Completed", DbType.Int32, RosterStatus.Completed);
            });
        }

        /// <summary>
        /// True when an employee has the area as default area or may work in it.
        /// </summary>
        public bool HasEmployeeAreas(Guid areaId)
        {
            return this.Exists("SELECT 1 FROM EmployeeArea WHERE AreaId=@Id UNION SELECT 1 FROM Employee WHERE DefaultAreaId=@Id", IdParameter("@Id", areaId));
        }

        public bool HasCompletedRoster(Guid areaId)
        {
            return this.Exists("SELECT 1 FROM Roster WHERE AreaId=@Id AND RosterStatusCodeId=@Completed", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, areaId);
                command.CreateParameter("@Completed", DbType.Int32, RosterStatus.Completed);
            });
        }

        public bool Exists(Guid siteId, String areaName)
        {
            throw new NotSupportedException();
        }

        public void AddAreaEmployeeType(Guid areaId, EmployeeType employeeType)
        {
            this.Execute("INSERT INTO AreaEmployeeType (AreaId, EmployeeTypeId) VALUES (@AreaId, @EmployeeTypeId)", command =>
            {
                command.CreateParameter("@AreaId", DbType.Guid, areaId);
                command.CreateParameter("@EmployeeTypeId", DbType.Guid, employeeType.Id);
            });
        }

        public void RemoveAreaEmployeeType(Guid areaId, EmployeeType employeeType)
        {
            throw new NotSupportedException();
        }

        public void RemoveAreaEmployeeType(Guid areaId)
        {
            this.Execute("DELETE FROM AreaEmployeeType WHERE AreaId=@AreaId", IdParameter("@AreaId", areaId));
        }

        /// <summary>
        /// The employee types the area is limited to (Id and description).
        /// </summary>
        public Collection<EmployeeType> RetrieveEmployeeTypes(Guid areaId)
        {
            return new Collection<EmployeeType>(this.ReadList(@"SELECT et.Id, et.Description FROM AreaEmployeeType aet
                                                                INNER JOIN EmployeeType et ON et.Id = aet.EmployeeTypeId
                                                                WHERE aet.AreaId=@AreaId ORDER BY et.Description", IdParameter("@AreaId", areaId),
                reader => new EmployeeType(DBUtilities.ValueAsUniqueIdentifier(reader, "Id")) { Description = DBUtilities.ValueAsString(reader, "Description") }));
        }

        /// <summary>
        /// The revenue streams whose revenue the area takes, each with the share it takes.
        /// </summary>
        public Collection<RevenueStream> RetrieveAreaRevenueStreams(Guid areaId)
        {
            return new Collection<RevenueStream>(this.ReadList(@"SELECT rs.Id, rs.Description, rs.SiteId, rs.RevGroupId, ars.RevenuePercent FROM AreaRevenueStreams ars
                                                                 INNER JOIN RevenueStream rs ON rs.Id = ars.RevenueStreamId
                                                                 WHERE ars.AreaId=@AreaId ORDER BY rs.Description", IdParameter("@AreaId", areaId),
                reader =>
                {
                    var stream = new RevenueStream(DBUtilities.ValueAsUniqueIdentifier(reader, "Id"), DBUtilities.ValueAsString(reader, "Description"))
                    {
                        ParentId = DBUtilities.ValueAsUniqueIdentifier(reader, "RevGroupId"),
                        RevenuePercent = DBUtilities.ValueAsDecimal(reader, "RevenuePercent")
                    };
                    stream.Site.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "SiteId");
                    return stream;
                }));
        }

        public void AddAreaRevenueStream(Guid areaId, RevenueStream revenueStream)
        {
            this.Execute("INSERT INTO AreaRevenueStreams (AreaId, RevenueStreamId, RevenuePercent) VALUES (@AreaId, @RevenueStreamId, @RevenuePercent)", command =>
            {
                command.CreateParameter("@AreaId", DbType.Guid, areaId);
                command.CreateParameter("@RevenueStreamId", DbType.Guid, revenueStream.Id);
                command.CreateParameter("@RevenuePercent", DbType.Decimal, revenueStream.RevenuePercent);
            });
        }

        public void RemoveAreaRevenueStream(Guid areaId, RevenueStream revenueStream)
        {
            throw new NotSupportedException();
        }

        public void RemoveAreaRevenueStream(Guid areaId)
        {
            this.Execute("DELETE FROM AreaRevenueStreams WHERE AreaId=@AreaId", IdParameter("@AreaId", areaId));
        }

        /// <summary>
        /// Adds the area under a new Id; a new site is its own site.
        /// </summary>
        public void Create(Area area)
        {
            area.Id = Guid.NewGuid().ToComb();
            if (area.AreaType == AreaType.Site)
            {
                area.SiteId = area.Id;
            }

            Insert(area);
        }

        /// <summary>
        /// Adds the group under its own Id; a group is its own group.
        /// </summary>
        public void CreateGroup(Area area)
        {
            area.GroupId = area.Id;
            area.AreaType = AreaType.Group;
            Insert(area);
        }

        private void Insert(Area area)
        {
            this.Execute(@"INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, ADesc, AreaType, IsActive, IsSpecificEmployeeType)
                           VALUES (@Id, @SiteId, @SuperAreaId, @GroupId, @Description, @ADesc, @AreaType, @IsActive, @IsSpecificEmployeeType)", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, area.Id);
                command.CreateParameter("@SiteId", DbType.Guid, area.SiteId.NullIfDefault());
                command.CreateParameter("@SuperAreaId", DbType.Guid, area.SuperAreaId.NullIfDefault());
                command.CreateParameter("@GroupId", DbType.Guid, area.GroupId.NullIfDefault());
                command.CreateParameter("@Description", DbType.String, area.Description);
                command.CreateParameter("@ADesc", DbType.String, area.Abbreviation);
                command.CreateParameter("@AreaType", DbType.Int32, area.AreaType);
                command.CreateParameter("@IsActive", DbType.Boolean, area.IsActive);
                command.CreateParameter("@IsSpecificEmployeeType", DbType.Boolean, area.IsSpecificEmployeeType);
            });
        }

        /// <summary>
        /// Deletes the area and the areas under it, with their employee types and revenue streams.
        /// </summary>
        public void Delete(Guid id)
        {
            foreach (Area area in RetrieveAreaListFromParent(id))
            {
                this.Execute("DELETE FROM AreaEmployeeType WHERE AreaId=@Id", IdParameter("@Id", area.Id));
                this.Execute("DELETE FROM AreaRevenueStreams WHERE AreaId=@Id", IdParameter("@Id", area.Id));
                this.Execute("DELETE FROM Area WHERE Id=@Id", IdParameter("@Id", area.Id));
            }
        }

        public void Delete(Guid siteId, string name)
        {
            throw new NotSupportedException();
        }

        public void Delete(Area area)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The site with the areas under it as its children and theirs, or null.
        /// </summary>
        public Area RetrieveSite(Guid id)
        {
            Collection<Area> areas = RetrieveAreas("a.SiteId=@Id", IdParameter("@Id", id));
            Area site = areas.FirstOrDefault(o => o.Id == id);
            if (site != null)
            {
                AddChildren(site, areas);
            }

            return site;
        }

        /// <summary>
        /// The sites of the group, each with the areas under it as its children and theirs.
        /// </summary>
        public Collection<Area> RetrieveHierachy(Guid groupId)
        {
            Collection<Area> areas = RetrieveAreas("a.GroupId=@GroupId AND a.SiteId IS NOT NULL", IdParameter("@GroupId", groupId));
            var sites = new Collection<Area>(areas.Where(o => o.Id == o.SiteId).ToList());
            foreach (Area site in sites)
            {
                AddChildren(site, areas);
            }

            return sites;
        }

        /// <summary>
        /// The area with its grace period, or null.
        /// </summary>
        public Area Retrieve(Guid id)
        {
            Area area = RetrieveAreas("a.Id=@Id", IdParameter("@Id", id)).FirstOrDefault();
            if (area != null)
            {
                area.GracePeriod = new GracePeriodDbManager(ConnectionString).RetrieveByReference(id) ?? new GracePeriod();
            }

            return area;
        }

        /// <summary>
        /// The area of the site that has the description, or null.
        /// </summary>
        public Area Retrieve(Guid siteId, String name)
        {
            return RetrieveAreas("a.SiteId=@SiteId AND a.Description=@Description", command =>
            {
                command.CreateParameter("@SiteId", DbType.Guid, siteId);
                command.CreateParameter("@Description", DbType.String, name);
            }).FirstOrDefault();
        }

        public Collection<Area> RetrieveDepartments(Guid siteId)
        {
            return RetrieveAreas("a.SiteId=@SiteId AND a.AreaType=@AreaType", command =>
            {
                command.CreateParameter("@SiteId", DbType.Guid, siteId);
                command.CreateParameter("@AreaType", DbType.Int32, AreaType.Department);
            });
        }

        /// <summary>
        /// The active areas under the site.
        /// </summary>
        public Collection<Area> RetrieveActiveAreaList(Guid siteId)
        {
            return RetrieveAreas("a.SiteId=@SiteId AND a.Id<>a.SiteId AND a.IsActive=1", IdParameter("@SiteId", siteId));
        }

        public Collection<Area> RetrieveFilteredAreaList(Guid siteId, Predicate<Area> match)
        {
            return new Collection<Area>(RetrieveAreaList(siteId).Where(o => match(o)).ToList());
        }

        /// <summary>
        /// The areas under the site.
        /// </summary>
        public Collection<Area> RetrieveAreaList(Guid siteId)
        {
            return RetrieveAreas("a.SiteId=@SiteId AND a.Id<>a.SiteId", IdParameter("@SiteId", siteId));
        }

        /// <summary>
        /// The area itself and every area under it, at any depth.
        /// </summary>
        public IEnumerable<Area> RetrieveAreaListFromParent(Guid parentId)
        {
            List<Area> areas = RetrieveAreas("a.Id=@ParentId", IdParameter("@ParentId", parentId)).ToList();
            for (int i = 0; i < areas.Count; i++)
            {
                areas.AddRange(RetrieveAreas("a.SuperAreaId=@ParentId", IdParameter("@ParentId", areas[i].Id)));
            }

            return areas;
        }

        public Collection<Area> RetrieveSiteList(Guid groupId)
        {
            return RetrieveAreas("a.GroupId=@GroupId AND a.Id=a.SiteId", IdParameter("@GroupId", groupId));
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
                            groups.Add(ReadCurrentAreaRecord("a", reader));
                        }
                    }
                }
            }

            return groups;
        }

        /// <summary>
        /// Saves the area's description, abbreviation, whether it is active and limited to its employee
        /// types, and its grace period.
        /// </summary>
        public void Update(Guid id, Area area)
        {
            this.Execute("UPDATE Area SET Description=@Description, ADesc=@ADesc, IsActive=@IsActive, IsSpecificEmployeeType=@IsSpecificEmployeeType WHERE Id=@Id", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, id);
                command.CreateParameter("@Description", DbType.String, area.Description);
                command.CreateParameter("@ADesc", DbType.String, area.Abbreviation);
                command.CreateParameter("@IsActive", DbType.Boolean, area.IsActive);
                command.CreateParameter("@IsSpecificEmployeeType", DbType.Boolean, area.IsSpecificEmployeeType);
            });
            new GracePeriodDbManager(ConnectionString).PersistForReference(id, GracePeriodReferenceCode.Area, area.GracePeriod);
        }

        public int RetrieveSiteCount(Guid groupId)
        {
            return Convert.ToInt32(this.Scalar("SELECT COUNT(*) FROM Area WHERE GroupId=@GroupId AND Id=SiteId", IdParameter("@GroupId", groupId)), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The areas of the group that the employee may work in.
        /// </summary>
        public Collection<Area> RetrieveEmployeeAreas(Guid employeeId, Guid groupId)
        {
            return RetrieveAreas("a.Id IN (SELECT AreaId FROM EmployeeArea WHERE EmployeeId=@EmployeeId) AND a.GroupId=@GroupId", command =>
            {
                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
            });
        }
    }
}
