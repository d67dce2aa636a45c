/*
 * Stores and reads revenue location rows in the ifRevenueLocation table, each tied to a revenue
 * site by RevenueSiteId and to an integer LocationId. Every public method opens its own
 * connection, runs one parameterised command and closes the connection in a finally block, so
 * calls share no state beyond the connection string. Reads select the Columns list under the alias
 * "rl" and turn each row into an object through ReadRevenueLocation. The filtered lists leave out
 * locations already referenced by RevenueStream or Area rows. RetrieveAreaId works the other way,
 * from integer site and location ids to an Area id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    public class RevenueLocationDbManager : BaseDBManager, IRevenueLocationManager
    {
        /// <summary>
        /// Column names selected by every read in this class; ReadRevenueLocation looks up the same
        /// five names, so a column added here also needs a matching line there.
        /// </summary>
        public static string[] Columns = { "ID", "LocationId", "RevenueSiteId", "Description", "IsRemoved" };

        public RevenueLocationDbManager()
        { }

        /// <summary>
        /// The connection string goes to BaseDBManager; GetConnection, used by every method here,
        /// comes from that base class.
        /// </summary>
        public RevenueLocationDbManager(string connectionString)
            : base(connectionString)
        { }

        #region Create, Update, Delete

        /// <summary>
        /// Inserts a new row; IsRemoved is not in the column list, so its stored value comes from
        /// the table rather than from location.IsRemoved.
        /// </summary>
        public void Create(RevenueLocation location)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        // The new id is generated here and written onto the caller's object before
                        // the insert, so after the call location.Id holds the key of the stored
                        // row; if the insert throws, the object keeps this unused id.
                        location.Id = Guid.NewGuid().ToComb();
                        com.CommandText = "INSERT INTO ifRevenueLocation (Id,LocationId,RevenueSiteId,Description) VALUES (@Id,@LocationId,@SiteId,@Description)";
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, location.Id);
                        DBUtilities.CreateParameter(com, "@LocationId", DbType.Int32, location.LocationId);
                        DBUtilities.CreateParameter(com, "@SiteId", DbType.Guid, location.RevenueSiteId);
                        DBUtilities.CreateParameter(com, "@Description", DbType.String, location.Description);

                        com.ExecuteNonQuery();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Changes only Description and IsRemoved for the row with the given id; LocationId and
        /// RevenueSiteId stay as stored, and any Id already on location is ignored in favour of the
        /// id argument.
        /// </summary>
        public void Update(Guid id, RevenueLocation location)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText = "UPDATE ifRevenueLocation SET Description=@Description,IsRemoved=@IsRemoved WHERE Id=@Id";
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(com, "@Description", DbType.String, location.Description);
                        DBUtilities.CreateParameter(com, "@IsRemoved", DbType.Boolean, location.IsRemoved);

                        // The scalar result is not used; if no row has this id, nothing changes
                        // and no error is raised, and location.Id is still set to id below.
                        com.ExecuteScalar();
                        location.Id = id;
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Removes the row outright, whereas Update with IsRemoved set keeps it in the table.
        /// </summary>
        public void Delete(Guid id)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText = "DELETE FROM ifRevenueLocation WHERE Id=@Id";
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);
                        com.ExecuteScalar();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// Builds one object from the current reader row, so the reader must already be positioned
        /// on a row. Each column is looked up as prefix plus column name, so with prefix "rl" the
        /// id comes from "rlID". Callers pass the same prefix they gave ColumnSelectList.
        /// </summary>
        public static RevenueLocation ReadRevenueLocation(string prefix, DbDataReader reader)
        {
            return new RevenueLocation
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "ID"),
                LocationId = DBUtilities.ValueAsInt(reader, prefix + "LocationId"),
                Description = DBUtilities.ValueAsString(reader, prefix + "Description"),
                IsRemoved = DBUtilities.ValueAsBoolean(reader, prefix + "IsRemoved"),
                RevenueSiteId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "RevenueSiteId"),
            };
        }

        #endregion

        #region Retrieve

        /// <summary>
        /// Returns the row with this id, or null when none exists.
        /// </summary>
        public RevenueLocation Retrieve(Guid id)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText = String.Format(CultureInfo.InvariantCulture, "SELECT {0} FROM ifRevenueLocation rl WHERE ID=@Id",
                            StringUtilities.ColumnSelectList("rl", Columns));
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            // The loop body returns on the first row, so at most one row is read;
                            // the finally still closes the connection on that return, and a query
                            // with no rows falls through to the null below.
                            while (reader.Read())
                            {
                                return ReadRevenueLocation("rl", reader);
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns every location, including ones with IsRemoved set, in whatever order the
        /// database yields them; an empty table gives an empty list, not null.
        /// </summary>
        public IEnumerable<RevenueLocation> RetrieveList()
        {
            List<RevenueLocation> returnValue = new List<RevenueLocation>();
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText =
                            String.Format(CultureInfo.InvariantCulture,
                                          "SELECT {0} FROM ifRevenueLocation rl",
                                          StringUtilities.ColumnSelectList("rl", Columns));

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                returnValue.Add(ReadRevenueLocation("rl", reader));
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns locations of the given site that no RevenueStream row points to; e.g. with
        /// locations A and B on the site and a stream referencing A, only B comes back.
        /// </summary>
        public IEnumerable<RevenueLocation> RetrieveAvailableForRevenueStream(Guid revenueSiteId)
        {
            List<RevenueLocation> returnValue = new List<RevenueLocation>();
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText =
                            String.Format(CultureInfo.InvariantCulture,
                                        "SELECT {0} FROM ifRevenueLocation rl WHERE rl.RevenueSiteId=@SiteId",
                                        StringUtilities.ColumnSelectList("rl", Columns));
                        // The IS NOT NULL filter matters: in SQL, NOT IN against a list holding a
                        // NULL is never true, so a single stream without a location would
                        // otherwise empty the result.
                        com.CommandText += " AND rl.Id NOT IN (SELECT DISTINCT RevenueLocationId FROM RevenueStream "+
                                          " WHERE RevenueLocationId IS NOT NULL)";

                        DBUtilities.CreateParameter(com, "@SiteId", DbType.Guid, revenueSiteId);

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                returnValue.Add(ReadRevenueLocation("rl", reader));
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the site's locations; with unAssignedOnly true, those referenced by any Area row
        /// are left out, and with false all of the site's locations are returned.
        /// </summary>
        public IEnumerable<RevenueLocation> RetrieveList(Guid revenueSiteId, bool unAssignedOnly)
        {
            List<RevenueLocation> returnValue = new List<RevenueLocation>();
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText =
                            String.Format(CultureInfo.InvariantCulture,
                                          "SELECT {0} FROM ifRevenueLocation rl WHERE rl.RevenueSiteId=@SiteId",
                                          StringUtilities.ColumnSelectList("rl", Columns));

                        if (unAssignedOnly)
                        {
                            // NULLs are excluded for the same NOT IN reason as in
                            // RetrieveAvailableForRevenueStream, here against
                            // Area.RevenueLocationId.
                            com.CommandText += " AND rl.Id NOT IN (SELECT DISTINCT RevenueLocationId FROM Area " +
                                               " WHERE RevenueLocationId IS NOT NULL)";
                        }
                        DBUtilities.CreateParameter(com, "@SiteId", DbType.Guid, revenueSiteId);

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                returnValue.Add(ReadRevenueLocation("rl", reader));
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Maps an integer site id and location id to the Area row linked to that location,
        /// returning Guid.Empty when nothing matches.
        /// </summary>
        public Guid RetrieveAreaId(int solvevioSiteId, int solvevioLocationId)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        // The join requires the area and its location to share a RevenueSiteId,
                        // and the site filter is on ifRevenueSite.SiteId, not the site's Guid;
                        // e.g. LocationId 7 with SiteId 3 matches only an area whose location has
                        // LocationId 7 and whose site has SiteId 3.
                        com.CommandText = @"SELECT A.ID FROM Area A
                                            INNER JOIN ifRevenueLocation L
                                            ON A.RevenueLocationId = L.ID AND A.RevenueSiteId = L.RevenueSiteId
                                            INNER JOIN ifRevenueSite S
                                            ON A.RevenueSiteId = S.ID
                                            WHERE L.LocationId = @LocationId AND S.SiteId = @SiteId";

                        DBUtilities.CreateParameter(com, "@SiteId", DbType.Int32, solvevioSiteId);
                        DBUtilities.CreateParameter(com, "@LocationId", DbType.Int32, solvevioLocationId);

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            // The query has no ORDER BY, so when several areas match, it does not
                            // fix which one is read first and returned.
                            if (reader.Read())
                                return DBUtilities.ValueAsUniqueIdentifier(reader, "ID");
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }

            return Guid.Empty;
        }
        #endregion

    }
}
