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
    /// Revenue streams in table RevenueStream: each site's own stream, its revenue groups and their
    /// revenue sources, linked to the point of sale's locations and revenue groups.
    /// </summary>
    public class RevenueStreamDbManager : BaseDBManager, IRevenueStreamManager
    {
        /// <summary>
        /// The stream's description, read back by RevenueDbManager as "Description".
        /// </summary>
        public static readonly string RevenueStreamColumns = "RevenueStream.Description";

        public RevenueStreamDbManager()
        {
        }

        public RevenueStreamDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// The columns of RevenueStream rs. RevGroupId is the parent stream: none for the site's own
        /// stream, that stream for a revenue group, the group for a revenue source. RevenueGroupId is
        /// the point of sale's revenue group (ifRevenueGroup) that a source takes its sales from.
        /// </summary>
        public static readonly string[] Columns = { "Id", "SiteId", "Description", "RevGroupId", "RevenueLocationId", "RevenueGroupId", "IsSundryStream" };

        /// <summary>
        /// The streams with their point of sale location (rl) and revenue group (rg), read with ReadStream.
        /// </summary>
        private static readonly string StreamSelect = "SELECT " + "rs".ColumnSelectList(Columns) + ", " + "rl".ColumnSelectList(RevenueLocationDbManager.Columns) +
            @", rg.Id AS rgId, rg.RevenueGroupId AS rgRevenueGroupId, rg.Description AS rgDescription, rg.IsRemoved AS rgIsRemoved
            FROM RevenueStream rs LEFT JOIN ifRevenueLocation rl ON rl.Id = rs.RevenueLocationId LEFT JOIN ifRevenueGroup rg ON rg.Id = rs.RevenueGroupId";

        private static RevenueStream ReadStream(DbDataReader reader)
        {
            var stream = new RevenueStream(DBUtilities.ValueAsUniqueIdentifier(reader, "rsId"), DBUtilities.ValueAsString(reader, "rsDescription"))
            {
                ParentId = DBUtilities.ValueAsUniqueIdentifier(reader, "rsRevGroupId"),
                IsSundryStream = DBUtilities.ValueAsBoolean(reader, "rsIsSundryStream"),
                RevenueLocation = RevenueLocationDbManager.ReadRevenueLocation("rl", reader),
                RevenueGroup = new RevenueGroup
                {
                    Id = DBUtilities.ValueAsUniqueIdentifier(reader, "rgId"),
                    RevenueGroupId = DBUtilities.ValueAsInt(reader, "rgRevenueGroupId"),
                    Description = DBUtilities.ValueAsString(reader, "rgDescription"),
                    IsRemoved = DBUtilities.ValueAsBoolean(reader, "rgIsRemoved")
                }
            };
            stream.Site.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "rsSiteId");
            return stream;
        }

        /// <summary>
        /// The stream of the point of sale site, location and revenue group, or null.
        /// </summary>
        public RevenueStream Lookup(int solvevioSiteId, int solvevioLocationNumber, int solvevioRevenueGroupNumber)
        {
            return this.ReadFirst(StreamSelect + @" INNER JOIN ifRevenueSite s ON s.Id = rl.RevenueSiteId
                                   WHERE s.SiteId=@SiteId AND rl.LocationId=@LocationId AND rg.RevenueGroupId=@RevenueGroupId", command =>
            {
                command.CreateParameter("@SiteId", DbType.Int32, solvevioSiteId);
                command.CreateParameter("@LocationId", DbType.Int32, solvevioLocationNumber);
                command.CreateParameter("@RevenueGroupId", DbType.Int32, solvevioRevenueGroupNumber);
            }, ReadStream);
        }

        /// <summary>
        /// The revenue group of the site whose revenue site is the point of sale site that is marked
        /// as the sundry stream: it takes the sales of locations that no group has.
        /// </summary>
        public RevenueStream RetrieveRevenueSiteSundryStream(int solvevioSiteId)
        {
            return this.ReadFirst(StreamSelect + @" INNER JOIN RevenueStream parent ON parent.Id = rs.RevGroupId
                                   INNER JOIN Area a ON a.Id = rs.SiteId INNER JOIN ifRevenueSite s ON s.Id = a.RevenueSiteId
                                   WHERE rs.IsSundryStream=1 AND parent.RevGroupId IS NULL AND s.SiteId=@SiteId",
                command => command.CreateParameter("@SiteId", DbType.Int32, solvevioSiteId), ReadStream);
        }

        /// <summary>
        /// The revenue source of the point of sale location that is marked as the sundry stream: it
        /// takes the location's sales of revenue groups that no source has.
        /// </summary>
        public RevenueStream RetrieveRevenueLocationSundryStream(int solvevioSiteId, int solvevioLocationId)
        {
            return this.ReadFirst(StreamSelect + @" INNER JOIN RevenueStream parent ON parent.Id = rs.RevGroupId
                                   INNER JOIN ifRevenueSite s ON s.Id = rl.RevenueSiteId
                                   WHERE rs.IsSundryStream=1 AND parent.RevGroupId IS NOT NULL AND s.SiteId=@SiteId AND rl.LocationId=@LocationId", command =>
            {
                command.CreateParameter("@SiteId", DbType.Int32, solvevioSiteId);
                command.CreateParameter("@LocationId", DbType.Int32, solvevioLocationId);
            }, ReadStream);
        }

        public void SetIsSundryStream(Guid revenueStreamId, Guid siteId, bool isSundry)
        {
            this.Execute("UPDATE RevenueStream SET IsSundryStream=@IsSundryStream WHERE Id=@Id AND SiteId=@SiteId", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, revenueStreamId);
                command.CreateParameter("@SiteId", DbType.Guid, siteId);
                command.CreateParameter("@IsSundryStream", DbType.Boolean, isSundry);
            });
        }

        /// <summary>
        /// Links the revenue group to the point of sale location; its sources follow the location and
        /// lose their point of sale revenue groups.
        /// </summary>
        public void SetRevenueLocation(Guid revenueStreamId, Guid siteId, Guid revenueLocationId)
        {
            Action<DbCommand> addParameters = command =>
            {
                command.CreateParameter("@Id", DbType.Guid, revenueStreamId);
                command.CreateParameter("@SiteId", DbType.Guid, siteId);
                command.CreateParameter("@RevenueLocationId", DbType.Guid, revenueLocationId.NullIfDefault());
            };
            this.Execute("UPDATE RevenueStream SET RevenueLocationId=@RevenueLocationId WHERE Id=@Id AND SiteId=@SiteId", addParameters);
            this.Execute("UPDATE RevenueStream SET RevenueLocationId=@RevenueLocationId, RevenueGroupId=NULL WHERE RevGroupId=@Id AND SiteId=@SiteId", addParameters);
        }

        public void SetRevenueGroup(Guid revenueStreamId, Guid siteId, Guid revenueGroupId)
        {
            this.Execute("UPDATE RevenueStream SET RevenueGroupId=@RevenueGroupId WHERE Id=@Id AND SiteId=@SiteId", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, revenueStreamId);
                command.CreateParameter("@SiteId", DbType.Guid, siteId);
                command.CreateParameter("@RevenueGroupId", DbType.Guid, revenueGroupId.NullIfDefault());
            });
        }

        public RevenueStream RetrieveSiteRevenueStream(Guid siteId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gives a new site its own revenue stream, the root of its revenue groups.
        /// </summary>
        public void InitaliseSiteRevenueStreams(Area site)
        {
            Create(new RevenueStream(Guid.Empty, site.Description) { Site = site });
        }

        public bool Create(RevenueStream revenueStream)
        {
            revenueStream.Id = Guid.NewGuid().ToComb();
            this.Execute("INSERT INTO RevenueStream (" + Columns.ColumnSelectList() + ") VALUES (" + string.Join(", ", Columns.Select(o => "@" + o).ToArray()) + ")",
                command => AddParameters(command, revenueStream.Id, revenueStream));
            return true;
        }

        /// <summary>
        /// Deletes the stream, its child streams and their allocation to areas.
        /// </summary>
        public bool Delete(Guid id)
        {
            Action<DbCommand> addParameters = command => command.CreateParameter("@Id", DbType.Guid, id);
            this.Execute("DELETE FROM AreaRevenueStreams WHERE RevenueStreamId IN (SELECT Id FROM RevenueStream WHERE Id=@Id OR RevGroupId=@Id)", addParameters);
            this.Execute("DELETE FROM RevenueStream WHERE RevGroupId=@Id", addParameters);
            return this.Execute("DELETE FROM RevenueStream WHERE Id=@Id", addParameters) > 0;
        }

        public RevenueStream Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The site's own stream, its revenue groups as its children and their sources as theirs; null
        /// when the site has no stream.
        /// </summary>
        public RevenueStream RetrieveRevenueStreamList(Guid siteId)
        {
            List<RevenueStream> streams = this.ReadList(StreamSelect + " WHERE rs.SiteId=@SiteId ORDER BY rs.Description",
                command => command.CreateParameter("@SiteId", DbType.Guid, siteId), ReadStream);
            RevenueStream root = streams.FirstOrDefault(o => o.ParentId == Guid.Empty);
            if (root != null)
            {
                root.AreaType = AreaType.Site;
                foreach (RevenueStream group in streams.Where(o => o.ParentId == root.Id))
                {
                    group.AreaType = AreaType.RevenueGroup;
                    root.Children.Add(group);
                    foreach (RevenueStream source in streams.Where(o => o.ParentId == group.Id))
                    {
                        source.AreaType = AreaType.RevenueSource;
                        group.Children.Add(source);
                    }
                }
            }

            return root;
        }

        public bool Update(Guid id, RevenueStream revenueStream)
        {
            return this.Execute("UPDATE RevenueStream SET " + string.Join(", ", Columns.Skip(1).Select(o => o + "=@" + o).ToArray()) + " WHERE Id=@Id",
                command => AddParameters(command, id, revenueStream)) > 0;
        }

        private static void AddParameters(DbCommand command, Guid id, RevenueStream revenueStream)
        {
            command.CreateParameter("@Id", DbType.Guid, id);
            command.CreateParameter("@SiteId", DbType.Guid, revenueStream.Site.Id);
            command.CreateParameter("@Description", DbType.String, revenueStream.Description);
            command.CreateParameter("@RevGroupId", DbType.Guid, revenueStream.ParentId.NullIfDefault());
            command.CreateParameter("@RevenueLocationId", DbType.Guid, revenueStream.RevenueLocation.Id.NullIfDefault());
            command.CreateParameter("@RevenueGroupId", DbType.Guid, revenueStream.RevenueGroup.Id.NullIfDefault());
            command.CreateParameter("@IsSundryStream", DbType.Boolean, revenueStream.IsSundryStream);
        }
    }
}
