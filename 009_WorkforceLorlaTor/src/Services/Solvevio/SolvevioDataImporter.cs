/*
 * Copies sites, locations, revenue groups and point-of-sale users from the Solvevio tables into
 * workforce records, adding, updating or soft-removing records so both sides match. Import drives
 * the whole run. Each Import* method reads one Solvevio table through the base class connection
 * into a list of plain objects. Each Merge* method then compares that list with the records
 * returned by the matching workforce manager. Sites are merged before locations, because a
 * location is joined to its workforce site through the site's workforce Id. Records are never
 * deleted: a workforce record with no Solvevio counterpart gets IsRemoved set and is saved through
 * its manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

using log4net;

using RENDALOR.Database.Core;

using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Solvevio
{
    /// <summary>
    /// SolvevioDataImporter is a helper class used for importing solvevio table data into
    /// workforce.
    /// </summary>
    public class SolvevioDataImporter : BaseDBManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SolvevioDataImporter));

        /// <summary>
        /// Workforce-side managers. Each Merge* method reads and writes only through these, while
        /// the Solvevio side is read directly over the base class connection. The constructor
        /// rejects a null for any of them, so they are never null after construction.
        /// </summary>
        private IRevenueGroupManager m_revenueGroupManager;
        private IRevenueSiteManager m_revenueSiteManager;
        private IRevenueLocationManager m_revenueLocationManager;
        private IPointOfSaleUserManager m_userManager;

        /// <summary>
        /// Initialises a new instance of the <see cref="SolvevioDataImporter"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="revenueSiteManager">The revenue site manager.</param>
        /// <param name="revenueLocationManager">The revenue location manager.</param>
        /// <param name="revenueGroupManager">The revenue group manager.</param>
        /// <param name="userManager">The user manager.</param>
        public SolvevioDataImporter(string connectionString,
            IRevenueSiteManager revenueSiteManager,
            IRevenueLocationManager revenueLocationManager,
            IRevenueGroupManager revenueGroupManager,
             IPointOfSaleUserManager userManager
            )
            : base(connectionString)
        {
            
            if (revenueGroupManager == null) throw new ArgumentNullException("revenueGroupManager");
            m_revenueGroupManager = revenueGroupManager;

            if (revenueSiteManager == null) throw new ArgumentNullException("revenueSiteManager");
            m_revenueSiteManager = revenueSiteManager;

            if (revenueLocationManager == null) throw new ArgumentNullException("revenueLocationManager");
            m_revenueLocationManager = revenueLocationManager;

            if (userManager == null) throw new ArgumentNullException("userManager");
            m_userManager = userManager;
        }

        /// <summary>
        /// First pass: each Solvevio site is matched to a workforce site by SiteId, then created or
        /// copied over. Second pass: every workforce site whose SiteId is absent from Solvevio is
        /// flagged removed. Matching scans the whole other list for every item, so the cost grows
        /// with the product of the two counts. If several records share a SiteId, only the first
        /// found is used.
        /// </summary>
        private void MergeSites(IEnumerable<RevenueSite> solvevioSites, IEnumerable<RevenueSite> workforceSites)
        {
            // Checks for new or updated solvevio sites
            foreach (RevenueSite site in solvevioSites)
            {
                RevenueSite workforceSite = workforceSites.FirstOrDefault(o => (o.SiteId == site.SiteId));
                if (workforceSite == null)
                {
                    // create new
                    m_revenueSiteManager.Create(site);
                }
                else
                {
                    // updates
                    workforceSite.SiteId = site.SiteId;
                    workforceSite.Description = site.Description;
                    workforceSite.GlobalSerialNumber = site.GlobalSerialNumber;
                    workforceSite.GlobalSiteId = site.GlobalSiteId;
                    // Clears the removal flag, so a site that reappears in Solvevio after being
                    // flagged removed becomes active again.
                    workforceSite.IsRemoved = false;
                    m_revenueSiteManager.Update(workforceSite.Id, workforceSite);
                }
            }

            // Set unused solvevio sites to removed
            foreach (RevenueSite site in workforceSites)
            {
                // This runs against the workforce list passed in. Sites created in the first loop
                // are not in that list, so they are never flagged here.
                RevenueSite solvevio = solvevioSites.FirstOrDefault(o => (o.SiteId == site.SiteId));
                if (solvevio == null)
                {
                    // Every unmatched site is saved again on every run, including sites already
                    // flagged removed on an earlier run.
                    site.IsRemoved = true;
                    m_revenueSiteManager.Update(site.Id, site);
                }
            }
        }

       

        /// <summary>
        /// Locations are keyed by the pair of Solvevio location number and workforce site Id,
        /// because location numbers are only unique within a site. For example, Solvevio location 3
        /// at SiteId 10 is looked up as LocationId 3 under the RevenueSite whose SiteId is 10. When
        /// revenueSites is empty, nothing runs at all, so no location is created or flagged
        /// removed.
        /// </summary>
        private void MergeLocations(IEnumerable<RevenueSite> revenueSites, IEnumerable<SolvevioLocation> solvevioLocations, IEnumerable<RevenueLocation> workforceLocations)
        {
            // create or update new solvevio locations
            if (revenueSites.Any())
            {
                foreach (SolvevioLocation location in solvevioLocations)
                {
                    // Turns the Solvevio site number into a workforce site. A location whose site
                    // has no workforce record is skipped rather than created without a site.
                    RevenueSite location_site = revenueSites.FirstOrDefault(o => (o.SiteId == location.SiteId));
                    if (location_site != null)
                    {
                        // The match requires both the location number and the workforce site Id.
                        // The same number under another site counts as a different location.
                        RevenueLocation rl = workforceLocations.FirstOrDefault(o => o.LocationId == location.Id && o.RevenueSiteId == location_site.Id);
                        if (rl == null)
                        {
                            rl = new RevenueLocation();
                            rl.LocationId = location.Id;
                            rl.RevenueSiteId = location_site.Id;
                            rl.Description = location.Description;
                            m_revenueLocationManager.Create(rl);
                        }
                        else
                        {
                            rl.RevenueSiteId = location_site.Id;
                            rl.LocationId = location.Id;
                            rl.Description = location.Description;
                            rl.IsRemoved = false;
                            m_revenueLocationManager.Update(rl.Id, rl);
                        }
                    }
                }

                // set non extant to removed
                foreach (RevenueLocation location_to_check in workforceLocations)
                {
                    // Workforce locations whose RevenueSiteId matches none of the given sites are
                    // left untouched. They are neither confirmed nor flagged removed.
                    RevenueSite location_site = revenueSites.FirstOrDefault(o => o.Id == location_to_check.RevenueSiteId);
                    if (location_site != null)
                    {
                        // Maps back from the workforce site Id to the Solvevio SiteId, so the
                        // check uses the same pair of keys as the first loop.
                        SolvevioLocation found = solvevioLocations.FirstOrDefault(o => o.Id == location_to_check.LocationId && o.SiteId== location_site.SiteId);
                        if (found == null)
                        {
                            location_to_check.IsRemoved = true;
                            m_revenueLocationManager.Update(location_to_check.Id, location_to_check);
                        }
                    }
                }
            }
           
        }

        /// <summary>
        /// Same two-pass add, update and soft-remove pattern as sites, keyed on UserId. Only
        /// ShortName is copied on update.
        /// </summary>
        private void MergeUsers(IEnumerable<PointOfSaleUser> solvevioUsers, IEnumerable<PointOfSaleUser> workforceUsers)
        {
            // Count() enumerates both sequences once just for this log line, before the merge
            // loops enumerate them again.
            log.DebugFormat("Merging {0} solvevio users with {1} workforce users", solvevioUsers.Count(), workforceUsers.Count());
            // Create or update users from solvevio
            foreach (PointOfSaleUser solvevioUser in solvevioUsers)
            {
                
                PointOfSaleUser existing = workforceUsers.FirstOrDefault(o => o.UserId == solvevioUser.UserId);
                if (existing == null)
                {
                    m_userManager.Create(solvevioUser);
                }
                else
                {
                    existing.UserId = solvevioUser.UserId;
                    existing.ShortName = solvevioUser.ShortName;
                    existing.IsRemoved = false;
                    m_userManager.Update(existing.Id, existing);
                }
            }

            // Set users to inactive when deleted in solvevio
            foreach (PointOfSaleUser user in workforceUsers)
            {
                PointOfSaleUser found = solvevioUsers.FirstOrDefault(o => o.UserId == user.UserId);
                if (found == null)
                {
                    user.IsRemoved = true;
                    m_userManager.Update(user.Id, user);
                }
            }
        }

        /// <summary>
        /// Same two-pass pattern as sites, keyed on RevenueGroupId. Description is the only data
        /// field copied, and a matched group has its removal flag cleared.
        /// </summary>
        private void MergeRevenueGroups(IEnumerable<RevenueGroup> solvevioGroups, IEnumerable<RevenueGroup> workforceGroups)
        {
            // add new revenue groups and update existing
            foreach (RevenueGroup solvevioGroup in solvevioGroups)
            {
                RevenueGroup existing = workforceGroups.FirstOrDefault(o => o.RevenueGroupId == solvevioGroup.RevenueGroupId);
                if (existing == null)
                {
                    m_revenueGroupManager.Create(solvevioGroup);
                }
                else
                {
                    existing.RevenueGroupId = solvevioGroup.RevenueGroupId;
                    existing.Description = solvevioGroup.Description;
                    existing.IsRemoved = false;
                    m_revenueGroupManager.Update(existing.Id, existing);
                }
            }

            // set groups to inactive when deleted in solvevio
            foreach (RevenueGroup group in workforceGroups)
            {
                RevenueGroup found = solvevioGroups.FirstOrDefault(o => o.RevenueGroupId == group.RevenueGroupId);
                if (found == null)
                {
                    group.IsRemoved = true;
                    m_revenueGroupManager.Update(group.Id, group);
                }
            }
        }

        /// <summary>
        /// Reads the whole Site table into a list before returning. The connection is therefore
        /// closed before any merge writes begin. Rows with SiteId 0 are excluded by the query.
        /// </summary>
        private IEnumerable<RevenueSite> ImportSolvevioSiteTable()
        {
            List<RevenueSite> siteList = new List<RevenueSite>();

            // The try/finally closes the connection even if the query or reading throws, and the
            // using block then disposes it.
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = "SELECT SiteId, SiteName, GlobalSiteId, GlobalSerialNo FROM Site WHERE SiteId <> 0";
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                RevenueSite site = new RevenueSite();
                                site.SiteId = DBUtilities.ValueAsInt(reader, "SiteId");
                                site.Description = DBUtilities.ValueAsString(reader, "SiteName");
                                site.GlobalSiteId = DBUtilities.ValueAsInt(reader, "GlobalSiteId");
                                site.GlobalSerialNumber = DBUtilities.ValueAsString(reader, "GlobalSerialNo");
                                siteList.Add(site);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return siteList;
        }

        private IEnumerable<PointOfSaleUser> ImportSolvevioUserTable()
        {
            List<PointOfSaleUser> userList = new List<PointOfSaleUser>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // Rows with UserId -1 or a NULL ShortName are excluded. Because NULL names
                        // never arrive, GetString below never meets DBNull.
                        command.CommandText = "SELECT UserId,ShortName FROM Users WHERE UserId <> -1 AND ShortName IS NOT NULL";
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                PointOfSaleUser user = new PointOfSaleUser();
                                // Columns are read by position, so 0 and 1 must stay in the same
                                // order as UserId and ShortName in the SELECT.
                                user.UserId = reader.GetInt32(0);
                                user.ShortName = reader.GetString(1);
                                userList.Add(user);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return userList;
        }

        private IEnumerable<SolvevioLocation> ImportSolvevioLocationTable()
        {
            List<SolvevioLocation> locationList = new List<SolvevioLocation>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // Every Location row is read with no filter. LocationNo becomes the Id
                        // that MergeLocations compares with RevenueLocation.LocationId.
                        command.CommandText = "SELECT LocationNo,SiteId, LocationName FROM Location";
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                SolvevioLocation location = new SolvevioLocation();
                                location.Id = DBUtilities.ValueAsInt(reader, "LocationNo");
                                location.Description = DBUtilities.ValueAsString(reader, "LocationName");
                                location.SiteId = DBUtilities.ValueAsInt(reader, "SiteId");
                                locationList.Add(location);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return locationList;
        }

        private IEnumerable<RevenueGroup> ImportSolvevioRevenueGroups()
        {
            List<RevenueGroup> groupList = new List<RevenueGroup>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // Every RevenueGroup row is read with no filter. RevenueGrpNo becomes the
                        // key matched against workforce groups.
                        command.CommandText = "SELECT RevenueGrpNo,GrpName FROM RevenueGroup";
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                RevenueGroup group = new RevenueGroup();
                                group.RevenueGroupId = DBUtilities.ValueAsInt(reader, "RevenueGrpNo");
                                group.Description = DBUtilities.ValueAsString(reader, "GrpName");
                                groupList.Add(group);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return groupList;
        }

        /// <summary>
        /// Imports sites, locations, revenue groups and users from the solvevio tables
        /// into workforce
        /// </summary>
        public void Import()
        {
            // Sites are merged first. Only after this can MergeLocations resolve Solvevio site
            // numbers to workforce site Ids.
            MergeSites(ImportSolvevioSiteTable(), m_revenueSiteManager.RetrieveList());
            // The workforce site list is fetched again here, after MergeSites has written, so
            // locations are matched against sites as they stand after that merge.
            MergeLocations(m_revenueSiteManager.RetrieveList()
                , ImportSolvevioLocationTable(), m_revenueLocationManager.RetrieveList());
            MergeRevenueGroups(ImportSolvevioRevenueGroups(), m_revenueGroupManager.RetrieveList());
            // Groups and users do not depend on sites or locations. Their position in this
            // sequence only fixes the order in which the four merges happen.
            MergeUsers(ImportSolvevioUserTable(), m_userManager.RetrieveList());            
        }
    }//EoC
}
