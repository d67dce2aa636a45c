/*
 * Stores and loads hourly and daily revenue forecast configurations, and the link row in
 * RevenueForecastSiteLink that ties a site to one config of each kind. Each method opens its own
 * connection from GetConnection, runs one parameterized command and closes the connection in a
 * finally block. Apart from the static column arrays, the class keeps no state of its own between
 * calls. The column arrays drive both the SELECT lists built by StringUtilities.ColumnSelectList
 * and the DatabaseOrdinalMapping lookups used by ReadHourlyRow and ReadDailyRow, so the query text
 * and the row reader agree on names. SetMapping asks HasMapping first and then inserts or updates
 * the link, and RetrieveSiteConfigurationList joins sites to whatever configs they are linked to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Data access for revenue forecast configs and their site links, exposed through
    /// IRevenueForecastManager; connections come from the BaseDBManager base class.
    /// </summary>
    public class RevenueForecastDbManager : BaseDBManager, IRevenueForecastManager
    {
        /// <summary>
        /// Column names of RevenueForecastDailyConfig used to build SELECT lists and to build the
        /// ordinal mapping that ReadDailyRow indexes by name. Every key ReadDailyRow looks up must
        /// appear here, and a new column needs an entry here, a line in ReadDailyRow and matching
        /// changes to the INSERT and UPDATE statements. Note the stored name
        /// IsRevenueAdjustedByPercentageAmount differs from the property
        /// IsRevenueAdjustedByPercentage.
        /// </summary>
        public static string[] DailyColumns = new string[] {
            "Id", 
            "Description",
            "BasedOnMethod",
            "BasedOnWeekendingDate",
            "IsDerivedFromActuals",
            "AdjustmentAmount",
            "GroupId",
            "BasedOnThisChosenAmount",
            "IsRevenueAdjustedByFixedAmount",
            "IsRevenueAdjustedByPercentageAmount",
            "DaysToApply"
        };

        /// <summary>
        /// Column names of RevenueForecastHourlyConfig, used the same way as DailyColumns. Hourly
        /// configs have a single IsRevenueAdjusted flag and no chosen amount or days-to-apply
        /// columns.
        /// </summary>
        public static string[] HourlyColumns = new string[] {
            "Id", 
            "Description",
            "BasedOnMethod",
            "BasedOnWeekendingDate",
            "IsDerivedFromActuals",
            "IsRevenueAdjusted",
            "AdjustmentAmount",
            "GroupId"
        };

        public RevenueForecastDbManager() { }

        /// <summary>
        /// Passes the connection string on to BaseDBManager, which GetConnection later uses.
        /// </summary>
        public RevenueForecastDbManager(string connectionString) : base(connectionString) { }

        #region Mapping
        /// <summary>
        /// Builds an hourly config from the reader's current row, finding each column through the
        /// mapping by its bare name. Because the mapping resolves names to ordinals, the same
        /// method serves both the plain hourly queries and the joined site query, where the columns
        /// carry the "hourly" prefix. BasedOnMethod is read as a short and cast to
        /// RevenueForecastMethodType; the second argument to ValueAs is the fallback passed for
        /// that column.
        /// </summary>
        public static RevenueForecastHourlyConfig ReadHourlyRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new RevenueForecastHourlyConfig
            {
                Id = reader.ValueAs<Guid>(mapping["Id"], Guid.Empty),
                Description = reader.ValueAs<string>(mapping["Description"], string.Empty),
                BasedOnMethod = (RevenueForecastMethodType)reader.ValueAs<short>(mapping["BasedOnMethod"],0),
                BasedOnWeekendingDate = reader.ValueAs<DateTime>(mapping["BasedOnWeekendingDate"], DateTime.MinValue),
                IsDerivedFromActuals = reader.ValueAs<bool>(mapping["IsDerivedFromActuals"]),
                IsRevenueAdjusted = reader.ValueAs<bool>(mapping["IsRevenueAdjusted"]),
                AdjustmentAmount = reader.ValueAs<decimal>(mapping["AdjustmentAmount"]),
                GroupId = reader.ValueAs<Guid>(mapping["GroupId"], Guid.Empty)
            };

        }

        /// <summary>
        /// Daily counterpart of ReadHourlyRow; it must be called on a reader positioned on a row,
        /// with a mapping built from DailyColumns. The property IsRevenueAdjustedByPercentage is
        /// filled from the column IsRevenueAdjustedByPercentageAmount, and DaysToApply is read as
        /// an int with 0 as its fallback.
        /// </summary>
        public static RevenueForecastDailyConfig ReadDailyRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new RevenueForecastDailyConfig
            {
                Id = reader.ValueAs<Guid>(mapping["Id"], Guid.Empty),
                Description = reader.ValueAs<string>(mapping["Description"], string.Empty),
                BasedOnMethod = (RevenueForecastMethodType)reader.ValueAs<short>(mapping["BasedOnMethod"], 0),
                BasedOnWeekendingDate = reader.ValueAs<DateTime>(mapping["BasedOnWeekendingDate"], DateTime.MinValue),
                BasedOnThisChosenAmount = reader.ValueAs<decimal>(mapping["BasedOnThisChosenAmount"], decimal.Zero),
                IsDerivedFromActuals = reader.ValueAs<bool>(mapping["IsDerivedFromActuals"]),
                IsRevenueAdjustedByFixedAmount = reader.ValueAs<bool>(mapping["IsRevenueAdjustedByFixedAmount"]),
                IsRevenueAdjustedByPercentage = reader.ValueAs<bool>(mapping["IsRevenueAdjustedByPercentageAmount"]),
                AdjustmentAmount = reader.ValueAs<decimal>(mapping["AdjustmentAmount"]),
                DaysToApply = reader.ValueAs<int>(mapping["DaysToApply"],0),
                GroupId = reader.ValueAs<Guid>(mapping["GroupId"], Guid.Empty)
            };

        }
        #endregion

        #region Site Configuration Mapping
        /// <summary>
        /// Reports whether RevenueForecastSiteLink already has a row for the site; reader.Read() is
        /// true as soon as one matching row exists, so more than one link row for a site still
        /// reads as true.
        /// </summary>
        private bool HasMapping(Guid siteId)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"SELECT SiteId FROM RevenueForecastSiteLink WHERE SiteId=@SiteId";
                        DBUtilities.CreateParameter(command, "@SiteId", DbType.Guid, siteId);
                        using (var reader = command.ExecuteReader())
                        {
                            return reader.Read();
                        }
                    }
                }
                finally
                {
                    // Runs after the return inside the try as well as after an exception, so the
                    // connection is closed on every path before the using block disposes it.
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts the link row for a site. Note the argument order is hourly then daily, while the
        /// column and parameter order in the SQL is daily then hourly; the parameters are bound by
        /// name, so each id still reaches its own column.
        /// </summary>
        private void CreateMapping(Guid siteId, Guid hourlyMappingId, Guid dailyMappingId)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"INSERT INTO RevenueForecastSiteLink (
                                                SiteId, RevenueForecastDailyConfigId, RevenueForecastHourlyConfigId
                                                ) VALUES (
                                                @SiteId, @RevenueForecastDailyConfigId, @RevenueForecastHourlyConfigId
                                                )";
                        DBUtilities.CreateParameter(command, "@SiteId", DbType.Guid, siteId);
                        // The config ids pass through NullIfDefault before being stored, the same
                        // treatment Create and Update give the weekending date.
                        DBUtilities.CreateParameter(command, "@RevenueForecastDailyConfigId", DbType.Guid, dailyMappingId.NullIfDefault());
                        DBUtilities.CreateParameter(command, "@RevenueForecastHourlyConfigId", DbType.Guid, hourlyMappingId.NullIfDefault());
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites both config columns of the site's link row; to change only one of them a
        /// caller has to pass the current value of the other, since there is no way to leave a
        /// column as it is.
        /// </summary>
        private void UpdateMapping(Guid siteId, Guid hourlyMappingId, Guid dailyMappingId)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"UPDATE RevenueForecastSiteLink SET
                                                RevenueForecastDailyConfigId=@DailyId,
                                                RevenueForecastHourlyConfigId=@HourlyId
                                                WHERE SiteId=@SiteId";
                        DBUtilities.CreateParameter(command, "@SiteId", DbType.Guid, siteId);
                        DBUtilities.CreateParameter(command, "@DailyId", DbType.Guid, dailyMappingId.NullIfDefault());
                        DBUtilities.CreateParameter(command, "@HourlyId", DbType.Guid, hourlyMappingId.NullIfDefault());
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Writes the site's link as an upsert: HasMapping decides between UpdateMapping and
        /// CreateMapping. The check and the write run on separate connections with no transaction
        /// around them.
        /// </summary>
        public void SetMapping(Guid siteId, Guid hourlyMappingId, Guid dailyMappingId)
        {
            if (HasMapping(siteId))
            {
                UpdateMapping(siteId, hourlyMappingId, dailyMappingId);
            }
            else
            {
                CreateMapping(siteId, hourlyMappingId, dailyMappingId);
            }
        }

        /// <summary>
        /// Lists every site in the group that the user is allowed to see, each paired with its
        /// linked hourly and daily config. An empty list is returned when nothing matches.
        /// </summary>
        public IEnumerable<RevenueForecastSiteMapping> RetrieveSiteConfigurationList(Guid userId, Guid groupId)
        {
            var results = new List<RevenueForecastSiteMapping>();
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // Column positions 0 to 2 are fixed (area id, description, abbreviation)
                        // and the reader below reads them by index; the prefixed config columns
                        // follow and are found by name. COALESCE turns a null Adesc into an empty
                        // string so GetString(2) gets a value.
                        command.CommandText = @"SELECT Area.Id, Area.Description, COALESCE(Area.Adesc,''), " +
                            StringUtilities.ColumnSelectList("daily", DailyColumns) + "," +
                            StringUtilities.ColumnSelectList("hourly", HourlyColumns) + @" FROM Area
                                                INNER JOIN dbo.UserDepartments(@Id) ud ON area.Id = ud.AreaId
                                                LEFT JOIN RevenueForecastSiteLink ON Area.Id=RevenueForecastSiteLink.SiteId
                                                LEFT JOIN RevenueForecastDailyConfig daily ON daily.Id = RevenueForecastSiteLink.RevenueForecastDailyConfigId
                                                LEFT JOIN RevenueForecastHourlyConfig hourly ON hourly.Id = RevenueForecastSiteLink.RevenueForecastHourlyConfigId
                                                WHERE Area.GroupId=@GroupId AND Area.SiteId=Area.Id";
                        DBUtilities.CreateParameter(command, "@GroupId", DbType.Guid, groupId);
                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, userId);
                        using (var reader = command.ExecuteReader())
                        {
                            // The mappings are built from the reader's columns before the first
                            // Read; the prefixes "hourly" and "daily" must match the table aliases
                            // used in ColumnSelectList and the JOINs, or the name lookups in
                            // ReadHourlyRow and ReadDailyRow will not find the columns.
                            var hourlyMapping = new DatabaseOrdinalMapping(reader, "hourly", HourlyColumns);
                            var dailyMapping = new DatabaseOrdinalMapping(reader, "daily", DailyColumns);
                            while (reader.Read())
                            {
                                var item = new RevenueForecastSiteMapping();
                                item.Site.Id = reader.GetGuid(0);
                                item.Site.SiteId = item.Site.Id;
                                item.Site.Description = reader.GetString(1);
                                item.Site.Abbreviation = reader.GetString(2);
                                // The group id is taken from the argument rather than read back,
                                // since the WHERE clause already restricts rows to that group.
                                item.Site.GroupId = groupId;
                                // HourlyConfig and DailyConfig are always new objects here, even
                                // for a site without a link; in that case they are built from null
                                // columns using the fallbacks given in ReadHourlyRow and
                                // ReadDailyRow.
                                item.HourlyConfig = ReadHourlyRow(reader, hourlyMapping);
                                item.DailyConfig = ReadDailyRow(reader, dailyMapping);
                                results.Add(item);
                            }  
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return results;
        }
        #endregion

        #region Maintenance
        /// <summary>
        /// Inserts a new hourly config. Any Id the caller set is replaced by a fresh comb Guid,
        /// which the caller can read back from config.Id after the call.
        /// </summary>
        public void Create(RevenueForecastHourlyConfig config)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    // The Id is assigned after the connection opens: if Open throws, config.Id is
                    // unchanged, but if the INSERT fails the object already carries the new Id.
                    config.Id = Guid.NewGuid().ToComb();
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"INSERT INTO RevenueForecastHourlyConfig (
                                                    Id, Description, BasedOnMethod, 
                                                    BasedOnWeekendingDate, IsDerivedFromActuals, 
                                                    IsRevenueAdjusted, AdjustmentAmount, GroupId
                                                    ) VALUES (
                                                    @Id, @Description, @BasedOnMethod, 
                                                    @BasedOnWeekendingDate, @IsDerivedFromActuals, 
                                                    @IsRevenueAdjusted, @AdjustmentAmount, @GroupId)";
                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, config.Id);
                        DBUtilities.CreateParameter(command, "@Description", DbType.String, config.Description);
                        DBUtilities.CreateParameter(command, "@BasedOnMethod", DbType.Int32, (int)config.BasedOnMethod);
                        // The weekending date goes through NullIfDefault, the counterpart of the
                        // DateTime.MinValue fallback used when reading it back.
                        DBUtilities.CreateParameter(command, "@BasedOnWeekendingDate", DbType.DateTime, config.BasedOnWeekendingDate.NullIfDefault());
                        DBUtilities.CreateParameter(command, "@IsDerivedFromActuals", DbType.Boolean, config.IsDerivedFromActuals); 
                        DBUtilities.CreateParameter(command, "@IsRevenueAdjusted", DbType.Boolean, config.IsRevenueAdjusted); 
                        DBUtilities.CreateParameter(command, "@AdjustmentAmount", DbType.Decimal, config.AdjustmentAmount);
                        DBUtilities.CreateParameter(command, "@GroupId", DbType.Guid, config.GroupId);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a new daily config; like the hourly Create, it replaces config.Id with a fresh
        /// comb Guid before the INSERT, and the new Id stays on the object for the caller.
        /// </summary>
        public void Create(RevenueForecastDailyConfig config)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    config.Id = Guid.NewGuid().ToComb();
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"INSERT INTO RevenueForecastDailyConfig (
                                                    Id, Description, BasedOnMethod, BasedOnWeekendingDate, IsDerivedFromActuals, AdjustmentAmount, 
                                                    GroupId, BasedOnThisChosenAmount, IsRevenueAdjustedByFixedAmount, 
                                                    IsRevenueAdjustedByPercentageAmount, DaysToApply
                                                    ) VALUES (
                                                    @Id, @Description, @BasedOnMethod, @BasedOnWeekendingDate, @IsDerivedFromActuals, @AdjustmentAmount, 
                                                    @GroupId, @BasedOnThisChosenAmount, @IsRevenueAdjustedByFixedAmount, 
                                                    @IsRevenueAdjustedByPercentageAmount, @DaysToApply)";
                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, config.Id);
                        DBUtilities.CreateParameter(command, "@Description", DbType.String, config.Description);
                        DBUtilities.CreateParameter(command, "@BasedOnMethod", DbType.Int32, (int)config.BasedOnMethod);
                        DBUtilities.CreateParameter(command, "@BasedOnWeekendingDate", DbType.DateTime, config.BasedOnWeekendingDate.NullIfDefault());
                        DBUtilities.CreateParameter(command, "@BasedOnThisChosenAmount", DbType.Decimal, config.BasedOnThisChosenAmount);
                        DBUtilities.CreateParameter(command, "@IsDerivedFromActuals", DbType.Boolean, config.IsDerivedFromActuals);
                        DBUtilities.CreateParameter(command, "@IsRevenueAdjustedByFixedAmount", DbType.Boolean, config.IsRevenueAdjustedByFixedAmount);
                        // The property IsRevenueAdjustedByPercentage is stored in the column
                        // IsRevenueAdjustedByPercentageAmount.
                        DBUtilities.CreateParameter(command, "@IsRevenueAdjustedByPercentageAmount", DbType.Boolean, config.IsRevenueAdjustedByPercentage);
                        DBUtilities.CreateParameter(command, "@AdjustmentAmount", DbType.Decimal, config.AdjustmentAmount);
                        DBUtilities.CreateParameter(command, "@GroupId", DbType.Guid, config.GroupId);
                        DBUtilities.CreateParameter(command, "@DaysToApply", DbType.Int32, config.DaysToApply);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Rewrites every column of the hourly config whose Id equals the id argument; config.Id is
        /// not used, so the row updated is chosen only by the argument. If no row has that id,
        /// nothing changes and no error is raised here.
        /// </summary>
        public void Update(Guid id, RevenueForecastHourlyConfig config)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"UPDATE RevenueForecastHourlyConfig 
                                                    SET Description=@Description, BasedOnMethod=@BasedOnMethod, 
                                                    BasedOnWeekendingDate=@BasedOnWeekendingDate, IsDerivedFromActuals=@IsDerivedFromActuals, 
                                                    IsRevenueAdjusted=@IsRevenueAdjusted, AdjustmentAmount=@AdjustmentAmount,GroupId=@GroupId
                                                    WHERE Id=@Id";
                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(command, "@Description", DbType.String, config.Description);
                        DBUtilities.CreateParameter(command, "@BasedOnMethod", DbType.Int32, (int)config.BasedOnMethod);
                        DBUtilities.CreateParameter(command, "@BasedOnWeekendingDate", DbType.DateTime, config.BasedOnWeekendingDate.NullIfDefault());
                        DBUtilities.CreateParameter(command, "@IsDerivedFromActuals", DbType.Boolean, config.IsDerivedFromActuals); 
                        DBUtilities.CreateParameter(command, "@IsRevenueAdjusted", DbType.Boolean, config.IsRevenueAdjusted); 
                        DBUtilities.CreateParameter(command, "@AdjustmentAmount", DbType.Decimal, config.AdjustmentAmount);
                        DBUtilities.CreateParameter(command, "@GroupId", DbType.Guid, config.GroupId);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Rewrites every column of the daily config identified by the id argument, including
        /// GroupId, so a config can be moved to another group by this call; config.Id is ignored.
        /// </summary>
        public void Update(Guid id, RevenueForecastDailyConfig config)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"UPDATE RevenueForecastDailyConfig SET
                                                    Description=@Description, BasedOnMethod=@BasedOnMethod, 
                                                    BasedOnWeekendingDate=@BasedOnWeekendingDate, IsDerivedFromActuals=@IsDerivedFromActuals, 
                                                    AdjustmentAmount=@AdjustmentAmount, GroupId=@GroupId, BasedOnThisChosenAmount=@BasedOnThisChosenAmount, 
                                                    IsRevenueAdjustedByFixedAmount=@IsRevenueAdjustedByFixedAmount, 
                                                    IsRevenueAdjustedByPercentageAmount=@IsRevenueAdjustedByPercentageAmount, DaysToApply=@DaysToApply
                                                    WHERE Id=@Id";
                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(command, "@Description", DbType.String, config.Description);
                        DBUtilities.CreateParameter(command, "@BasedOnMethod", DbType.Int32, (int)config.BasedOnMethod);
                        DBUtilities.CreateParameter(command, "@BasedOnWeekendingDate", DbType.DateTime, config.BasedOnWeekendingDate.NullIfDefault());
                        DBUtilities.CreateParameter(command, "@BasedOnThisChosenAmount", DbType.Decimal, config.BasedOnThisChosenAmount);
                        DBUtilities.CreateParameter(command, "@IsDerivedFromActuals", DbType.Boolean, config.IsDerivedFromActuals);
                        DBUtilities.CreateParameter(command, "@IsRevenueAdjustedByFixedAmount", DbType.Boolean, config.IsRevenueAdjustedByFixedAmount);
                        DBUtilities.CreateParameter(command, "@IsRevenueAdjustedByPercentageAmount", DbType.Boolean, config.IsRevenueAdjustedByPercentage);
                        DBUtilities.CreateParameter(command, "@AdjustmentAmount", DbType.Decimal, config.AdjustmentAmount);
                        DBUtilities.CreateParameter(command, "@GroupId", DbType.Guid, config.GroupId);
                        DBUtilities.CreateParameter(command, "@DaysToApply", DbType.Int32, config.DaysToApply);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns all hourly configs in the group, in whatever order the database returns them; an
        /// empty list when the group has none.
        /// </summary>
        public IEnumerable<RevenueForecastHourlyConfig> RetrieveHourlyList(Guid groupId) 
        {
            var results = new List<RevenueForecastHourlyConfig>();
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"SELECT " + StringUtilities.ColumnSelectList(HourlyColumns) + " FROM RevenueForecastHourlyConfig WHERE GroupId=@GroupId";
                        DBUtilities.CreateParameter(command, "@GroupId", DbType.Guid, groupId);
                        using (var reader = command.ExecuteReader())
                        {
                            // This mapping is built without a prefix because the SELECT list here
                            // uses bare column names.
                            var mapping = new DatabaseOrdinalMapping(reader, HourlyColumns);
                            while (reader.Read())
                            {
                                results.Add(ReadHourlyRow(reader, mapping));
                            }
                        }                        
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return results;
        }

        /// <summary>
        /// Returns all daily configs in the group, in database order, or an empty list.
        /// </summary>
        public IEnumerable<RevenueForecastDailyConfig> RetrieveDailyList(Guid groupId)
        {
            var results = new List<RevenueForecastDailyConfig>();
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"SELECT " + StringUtilities.ColumnSelectList(DailyColumns) + " FROM RevenueForecastDailyConfig WHERE GroupId=@GroupId";
                        DBUtilities.CreateParameter(command, "@GroupId", DbType.Guid, groupId);
                        using (var reader = command.ExecuteReader())
                        {
                            var mapping = new DatabaseOrdinalMapping(reader, DailyColumns);
                            while (reader.Read())
                            {
                                results.Add(ReadDailyRow(reader, mapping));
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return results;
        }

        /// <summary>
        /// Loads one hourly config by id, or returns null when no row matches.
        /// </summary>
        public RevenueForecastHourlyConfig RetrieveHourlyConfig(Guid id)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"SELECT " + StringUtilities.ColumnSelectList(HourlyColumns) + " FROM RevenueForecastHourlyConfig WHERE Id=@Id";
                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, id);
                        using (var reader = command.ExecuteReader())
                        {
                            var mapping = new DatabaseOrdinalMapping(reader, HourlyColumns);
                            if (reader.Read())
                            {
                                // Returning from inside the using and try blocks still disposes
                                // the reader and command and runs the finally that closes the
                                // connection.
                                return ReadHourlyRow(reader, mapping);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            // Reached only when Read found no row; callers must handle null.
            return null;
        }

        /// <summary>
        /// Loads one daily config by id, or returns null when no row matches.
        /// </summary>
        public RevenueForecastDailyConfig RetrieveDailyConfig(Guid id)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"SELECT " + StringUtilities.ColumnSelectList(DailyColumns) + " FROM RevenueForecastDailyConfig WHERE Id=@Id";
                        DBUtilities.CreateParameter(command, "@Id", DbType.Guid, id);
                        using (var reader = command.ExecuteReader())
                        {
                            var mapping = new DatabaseOrdinalMapping(reader, DailyColumns);
                            if (reader.Read())
                            {
                                return ReadDailyRow(reader, mapping);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes the hourly config row with config.Id; the other fields of config are not used.
        /// Only the config table is targeted; RevenueForecastSiteLink is not touched by this
        /// method.
        /// </summary>
        public void Delete(RevenueForecastHourlyConfig config)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"DELETE FROM RevenueForecastHourlyConfig WHERE Id=@Id";
                        DBUtilities.CreateParameter(command, "Id", DbType.Guid, config.Id);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the daily config row with config.Id; like the hourly Delete, it issues no
        /// statement against RevenueForecastSiteLink.
        /// </summary>
        public void Delete(RevenueForecastDailyConfig config)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (var command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"DELETE FROM RevenueForecastDailyConfig WHERE Id=@Id";
                        DBUtilities.CreateParameter(command, "Id", DbType.Guid, config.Id);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        #endregion
    }
}
