/*
 * Loads, saves and deletes break time setups, each a BreakTimeSetup header row plus its
 * BreakTimeSetupDetails rows, using plain SQL over connections from BaseDBManager. Every method
 * opens its own connection, runs one statement and closes it in a finally block. The read paths
 * fetch headers first, close that connection, then fetch each header's details with
 * RetrieveDetails and attach them through SetBreakSetup keyed by BreakNumber. Persist groups the
 * header write, a delete of all existing details and the re-insertion of the enabled details in
 * one TransactionScope, so they commit or roll back together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Transactions;

using log4net;

using RENDALOR.Database.Core;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    public class BreakTimeSetupDbManager : BaseDBManager, IBreakTimeSetupManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BreakTimeSetupDbManager));

        /// <summary>
        /// Column names for detail rows; the same array builds the SELECT list and the ordinal
        /// mapping, so a new column must also be added to ReadCurrentDetailRow and CreateDetail.
        /// BreakTimeSetupId is left out because it is only used as a filter and insert value.
        /// </summary>
        public static readonly string[] DetailColumns = new[]
                                                        {
                                                            "Id", "BreakNumber", "IsEnabled",
                                                            "MinutesWorked", "Entitlement", "IsPaid", "DefaultMinutesAfterRestart", "IsFromStartOfDay"
                                                        };

        /// <summary>
        /// Header column names, shared by the SELECT lists and the ordinal mappings of Retrieve and
        /// RetrieveList, and aliased in RetrieveBreakTimeSetup.
        /// </summary>
        public static readonly string[] Columns = new[]
                                                  {
                                                      "Id", "Description",
                                                  };

        public BreakTimeSetupDbManager()
        {
            log.Debug("BreakTimeSetupDbManager constructor");
        }

        public BreakTimeSetupDbManager(string connectionString)
            : base(connectionString)
        {
            log.Debug("BreakTimeSetupDbManager constructor with connection string:");
        }

        /// <summary>
        /// Builds a detail from the reader's current row, looking up each ordinal by column name in
        /// the mapping; the second argument of each ValueAs call is a typed fallback whose (byte)
        /// and (short) casts match the property types.
        /// </summary>
        public static BreakTimeSetupDetail ReadCurrentDetailRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new BreakTimeSetupDetail
                   {
                       Id = reader.ValueAs(mapping["Id"], Guid.Empty),
                       IsEnabled = reader.ValueAs(mapping["IsEnabled"], false),
                       BreakNumber = reader.ValueAs(mapping["BreakNumber"], (byte)0),
                       MinutesWorked = reader.ValueAs(mapping["MinutesWorked"], (short)0),
                       Entitlement = reader.ValueAs(mapping["Entitlement"], (short)0),
                       IsPaid = reader.ValueAs(mapping["IsPaid"], false),
                       DefaultMintuesAfterRestart = reader.ValueAs(mapping["DefaultMinutesAfterRestart"], (short)0),
                       IsFromStartOfDay = reader.ValueAs(mapping["IsFromStartOfDay"], false),
                   };
        }

        /// <summary>
        /// Builds a header with only Id and Description; its details are attached later by the
        /// caller from RetrieveDetails.
        /// </summary>
        public static BreakTimeSetup ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new BreakTimeSetup
                       {
                           Id = reader.ValueAs(mapping["Id"], Guid.Empty),
                           Description = reader.ValueAs(mapping["Description"], string.Empty),
                       };
        }

        /// <summary>
        /// Returns the setup with this Id together with its details, or null when no header row
        /// matches.
        /// </summary>
        public BreakTimeSetup Retrieve(Guid id)
        {
            BreakTimeSetup setup = null;
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT " + Columns.ColumnSelectList() + " FROM BreakTimeSetup WHERE Id=@Id";
                        cmd.CreateParameter("@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // Only the first row is read; with no row, setup stays null and the
                            // detail lookup below is skipped.
                            if (reader.Read()) { setup = ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, Columns)); }
                        }
                        
                        // execute command
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    // Closing in finally releases the connection even when the command throws; the
                    // using block then disposes it.
                    conn.Close();
                }
            }

            // populate the break time setup details
            if (setup != null)
            {
                // Details come from a second connection opened after the first has been closed.
                IEnumerable<BreakTimeSetupDetail> details = RetrieveDetails(setup.Id);
                foreach (BreakTimeSetupDetail detail in details) { setup.SetBreakSetup(detail.BreakNumber, detail); }
            }

            return setup;
        }

        /// <summary>
        /// Returns every header with its details; the list is empty when the table has no rows.
        /// </summary>
        public IEnumerable<BreakTimeSetup> RetrieveList()
        {
            var setups = new List<BreakTimeSetup>();
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT " + Columns.ColumnSelectList() + " FROM BreakTimeSetup";
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // A fresh ordinal mapping is built for each row from the same Columns
                            // array.
                            while (reader.Read()) { setups.Add(ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, Columns))); }
                        }
                        // execute command
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            // populate the break time setup details
            foreach (BreakTimeSetup setup in setups)
            {
                // One detail query runs per header, so three setups cost one header query plus
                // three detail queries.
                IEnumerable<BreakTimeSetupDetail> details = RetrieveDetails(setup.Id);
                foreach (BreakTimeSetupDetail detail in details) { setup.SetBreakSetup(detail.BreakNumber, detail); }
            }

            return setups;
        }

        /// <summary>
        /// Collects every detail row whose BreakTimeSetupId equals the given header Id; an Id with
        /// no details gives an empty list.
        /// </summary>
        private IEnumerable<BreakTimeSetupDetail> RetrieveDetails(Guid id)
        {
            var details = new List<BreakTimeSetupDetail>();
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT " + DetailColumns.ColumnSelectList() + " FROM BreakTimeSetupDetails WHERE BreakTimeSetupId=@Id";
                        cmd.CreateParameter("@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read()) { details.Add(ReadCurrentDetailRow(reader, new DatabaseOrdinalMapping(reader, DetailColumns))); }
                        }
                        // execute command
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return details;
        }

        /// <summary>
        /// Inserts one detail under headerId, linking the row to its header through the
        /// BreakTimeSetupId column.
        /// </summary>
        private void CreateDetail(Guid headerId, BreakTimeSetupDetail setup)
        {
            // A new Id is generated and written back onto the detail object, so any Id it already
            // had is replaced.
            setup.Id = Guid.NewGuid().ToComb();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand  cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"INSERT INTO BreakTimeSetupDetails (
                                                    Id, BreakTimeSetupId, BreakNumber, IsEnabled, MinutesWorked, IsFromStartOfDay, Entitlement, DefaultMinutesAfterRestart, IsPaid
                                                ) VALUES (
                                                    @Id, @BreakTimeSetupId, @BreakNumber, @IsEnabled, @MinutesWorked, @IsFromStartOfDay, @Entitlement, @DefaultMinutesAfterRestart, @IsPaid
                                                )";

                        cmd.CreateParameter("@Id", DbType.Guid, setup.Id);
                        cmd.CreateParameter("@BreakTimeSetupId", DbType.Guid, headerId);
                        // The DbType values (Byte, Int16, Boolean) match the byte, short and bool
                        // fallbacks used when reading the same columns.
                        cmd.CreateParameter("@BreakNumber", DbType.Byte, setup.BreakNumber);
                        cmd.CreateParameter("@IsEnabled", DbType.Boolean, setup.IsEnabled);
                        cmd.CreateParameter("@MinutesWorked", DbType.Int16, setup.MinutesWorked);
                        cmd.CreateParameter("@IsFromStartOfDay", DbType.Boolean, setup.IsFromStartOfDay);
                        cmd.CreateParameter("@Entitlement", DbType.Int16, setup.Entitlement);
                        cmd.CreateParameter("@DefaultMinutesAfterRestart", DbType.Int16, setup.DefaultMintuesAfterRestart);
                        cmd.CreateParameter("@IsPaid", DbType.Boolean, setup.IsPaid);

                        // execute command
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Rewrites only Description for the row whose Id matches; the details are handled
        /// separately by Persist.
        /// </summary>
        private void Update(BreakTimeSetup setup)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"UPDATE BreakTimeSetup SET 
                                                Description=@Description
                                            WHERE Id=@Id";

                        cmd.CreateParameter("@Id", DbType.Guid, setup.Id);
                        cmd.CreateParameter("@Description", DbType.String, setup.Description);

                        // execute command
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a new header; the Id comes from Guid.NewGuid passed through ToComb and is stored
        /// on the object so Persist can use it as the details' foreign key.
        /// </summary>
        private void Create(BreakTimeSetup setup)
        {
            setup.Id = Guid.NewGuid().ToComb();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "INSERT INTO BreakTimeSetup (Id,Description) VALUES (@Id,@Description)";
                        cmd.CreateParameter("@Id", DbType.Guid, setup.Id);
                        cmd.CreateParameter("@Description", DbType.String, setup.Description);

                        // execute command
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Saves a header and replaces all of its details; an empty Id means insert, any other Id
        /// means update.
        /// </summary>
        public void Persist(BreakTimeSetup setup)
        {
            // Each helper opens its own connection inside this scope, so the connections can
            // enlist in its transaction; if scope.Complete is not reached, disposing the scope
            // rolls the work back.
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                // Add BreakTimeSetup Header
                if (setup.Id == Guid.Empty) { Create(setup); }
                else { Update(setup); }

                // Delete RemovedDetails
                RemoveDetails(setup.Id);

                // Add New Details
                foreach (BreakTimeSetupDetail newDetail in setup.Details.Where(o => o.IsEnabled)) { CreateDetail(setup.Id, newDetail); }

                // Complete runs only after every statement has succeeded; an exception skips it
                // and the whole save is undone.
                scope.Complete();
            }
        }

        /// <summary>
        /// Counts EmployeeType rows whose BreakTimeSetupId is this setup, so zero means no employee
        /// type uses it.
        /// </summary>
        public int EmployeeTypeCount(Guid id)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT COUNT(*) FROM EmployeeType WHERE BreakTimeSetupId=@Id";
                        cmd.CreateParameter("@Id", DbType.Guid, id);

                        // execute command
                        return Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes every detail row of a header; Persist then re-inserts the enabled ones, so
        /// details get new Ids on every save.
        /// </summary>
        private void RemoveDetails(Guid id)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "DELETE FROM BreakTimeSetupDetails WHERE BreakTimeSetupId=@Id";
                        cmd.CreateParameter("@Id", DbType.Guid, id);

                        // execute command
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the header row with this Id; this statement touches no BreakTimeSetupDetails
        /// rows.
        /// </summary>
        public void Remove(Guid id)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "DELETE FROM BreakTimeSetup WHERE Id=@Id";
                        cmd.CreateParameter("@Id", DbType.Guid, id);

                        // execute command
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Finds the setup linked to an employee through EmployeeEmployeeType and EmployeeType,
        /// restricted to rows with IsFirst=1, and returns it with its details or null when none
        /// matches.
        /// </summary>
        public BreakTimeSetup RetrieveBreakTimeSetup(Guid employeeId)
        {
            BreakTimeSetup setup = null;

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        // The header columns are selected under the BTS alias, and the same alias
                        // is given to the ordinal mapping below so that plain names like Id
                        // resolve.
                        cmd.CommandText = @"SELECT " + Columns.ColumnSelectList("BTS") + @" FROM EmployeeEmployeeType
                                            INNER JOIN EmployeeType ON EmployeeType.Id = EmployeeEmployeeType.EmployeeTypeID
                                            INNER JOIN BreakTimeSetup BTS ON BTS.Id = EmployeeType.BreakTimeSetupId
                                            WHERE EmployeeId=@EmployeeId AND IsFirst=1";
                        cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);

                        // populate the break time setup
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // Only the first matching row is used, even when several rows pass the
                            // IsFirst filter.
                            if (reader.Read())
                            {
                                var columnMap = new DatabaseOrdinalMapping(reader, "BTS", Columns);

                                // Unlike ReadCurrentRow, the values are read with GetGuid and
                                // GetString directly, with no fallback value passed.
                                setup = new BreakTimeSetup 
                                        { 
                                            Id = reader.GetGuid(columnMap["Id"]), 
                                            Description = reader.GetString(columnMap["Description"]) 
                                        };
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            // populate the break time setup details
            if (setup != null)
            {
                IEnumerable<BreakTimeSetupDetail> details = RetrieveDetails(setup.Id);
                foreach (BreakTimeSetupDetail detail in details) { setup.SetBreakSetup(detail.BreakNumber, detail); }
            }

            return setup;
        }

    }
}
