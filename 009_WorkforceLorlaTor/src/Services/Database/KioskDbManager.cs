using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using log4net;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Kiosks (time clocks) of a site in table KioskParam, with the areas that can be clocked into
    /// at each (KioskArea), its fingerprint reader (UareU), proximity card reader (Proxy) and grace
    /// period (GracePeriod referenced as Kiosk). A kiosk's own settings are the Config rows of its
    /// site's group under its ConfigurationName.
    /// </summary>
    public class KioskDbManager : BaseDBManager, IKioskManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(KioskDbManager));

        public static readonly string[] Columns = new string[] { "Id", "SiteId", "Name", "Description", "DeviceTypeId",
            "TimeOut", "AdminPIN", "DisplaySummaryScreen", "AdjustActivities", "AutoViewUnreadMessages",
            "EnableAvailabilityFunctions", "AllowMinimise", "PromptBreakTypes", "PaperSize", "IsGenericTextPrinter",
            "PrintSchedules", "PrintActuals", "LastPoll" };

        public static readonly string[] ProxyColumns = new string[] { "KioskId", "Port", "BaudRate", "Parity", "DataBit",
            "StopBit", "Timeout", "RXBufferThreshold" };

        public KioskDbManager()
        {
        }

        public KioskDbManager(string connectionString)
            : base(connectionString)
        {
        }

        private static string SelectKiosks()
        {
            return "SELECT " + "k".ColumnSelectList(Columns) + ", " + "s".ColumnSelectList(AreaDbManager.Columns) + ", " +
                UareuDbManager.UareUColumns + ", " + "p".ColumnSelectList(ProxyColumns) + ", " +
                "g".ColumnSelectList(GracePeriodDbManager.Columns) +
                @" FROM KioskParam k
                   INNER JOIN Area s ON s.Id = k.SiteId
                   LEFT JOIN UareU ON UareU.KioskId = k.Id
                   LEFT JOIN Proxy p ON p.KioskId = k.Id
                   LEFT JOIN GracePeriod g ON g.RefId = k.Id AND g.RefCode = 1";
        }

        public static Kiosk ReadCurrentRow(DbDataReader reader)
        {
            DatabaseOrdinalMapping k = new DatabaseOrdinalMapping(reader, "k", Columns);
            DatabaseOrdinalMapping p = new DatabaseOrdinalMapping(reader, "p", ProxyColumns);

            Kiosk kiosk = new Kiosk
            {
                Id = reader.ValueAs(k["Id"], Guid.Empty),
                Name = reader.ValueAs(k["Name"], string.Empty),
                Description = reader.ValueAs(k["Description"], string.Empty),
                Site = AreaDbManager.ReadCurrentAreaRecord("s", reader),
                Timeout = reader.ValueAs(k["TimeOut"], 0),
                AdminPin = reader.ValueAs(k["AdminPIN"], string.Empty),
                DisplaySummaryScreen = reader.ValueAs(k["DisplaySummaryScreen"], false),
                AdjustActivities = reader.ValueAs(k["AdjustActivities"], false),
                AutoViewUnreadMessages = reader.ValueAs(k["AutoViewUnreadMessages"], false),
                EnableAvailabilityFunctions = reader.ValueAs(k["EnableAvailabilityFunctions"], false),
                AllowMinimise = reader.ValueAs(k["AllowMinimise"], false),
                PromptBreakTypes = reader.ValueAs(k["PromptBreakTypes"], false),
                PaperSize = reader.ValueAs(k["PaperSize"], 0),
                IsGenericTextPrinter = reader.ValueAs(k["IsGenericTextPrinter"], false),
                PrintSchedules = reader.ValueAs(k["PrintSchedules"], false),
                PrintActuals = reader.ValueAs(k["PrintActuals"], false),
                LastPoll = reader.ValueAs(k["LastPoll"], DateTime.MinValue),
                FingerprintReader = UareuDbManager.ReadCurrentDevice(reader),
                GracePeriod = GracePeriodDbManager.ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, "g", GracePeriodDbManager.Columns)),
                ProxyReader = new Proxy
                {
                    KioskId = reader.ValueAs(k["Id"], Guid.Empty),
                    Port = reader.ValueAs(p["Port"], 0),
                    BaudRate = reader.ValueAs(p["BaudRate"], 0),
                    Parity = reader.ValueAs(p["Parity"], 0),
                    DataBit = reader.ValueAs(p["DataBit"], 0),
                    StopBit = reader.ValueAs(p["StopBit"], 0),
                    Timeout = reader.ValueAs(p["Timeout"], 0),
                    RXBufferThreshold = reader.ValueAs(p["RXBufferThreshold"], 0)
                }
            };
            kiosk.DeviceType.Id = reader.ValueAs(k["DeviceTypeId"], 0);
            return kiosk;
        }

        private Collection<Kiosk> RetrieveKiosks(string where, string parameterName, Guid value)
        {
            Collection<Kiosk> kiosks = new Collection<Kiosk>(this.ReadList(SelectKiosks() + " WHERE " + where + " ORDER BY k.Name",
                cmd => cmd.CreateParameter(parameterName, DbType.Guid, value), ReadCurrentRow));

            foreach (Kiosk kiosk in kiosks)
            {
                foreach (Area area in RetrieveKioskAreas(kiosk.Id))
                {
                    kiosk.KioskAreas.Add(area);
                }
            }

            return kiosks;
        }

        private IEnumerable<Area> RetrieveKioskAreas(Guid kioskId)
        {
            return this.ReadList("SELECT " + "a".ColumnSelectList(AreaDbManager.Columns) +
                            " FROM KioskArea INNER JOIN Area a ON a.Id = KioskArea.AreaId WHERE KioskArea.KioskId=@KioskId ORDER BY a.Description",
                cmd => cmd.CreateParameter("@KioskId", DbType.Guid, kioskId), reader => AreaDbManager.ReadCurrentAreaRecord("a", reader));
        }

        public Kiosk Retrieve(Guid id)
        {
            return RetrieveKiosks("k.Id=@Id", "@Id", id).FirstOrDefault();
        }

        public Collection<Kiosk> RetrieveList(Guid siteId)
        {
            return RetrieveKiosks("k.SiteId=@SiteId", "@SiteId", siteId);
        }

        public Collection<Kiosk> RetrieveListByGroup(Guid groupId)
        {
            return RetrieveKiosks("s.GroupId=@GroupId", "@GroupId", groupId);
        }

        public int KioskCount(Guid groupId)
        {
            return this.Count("SELECT COUNT(*) FROM KioskParam k INNER JOIN Area s ON s.Id = k.SiteId WHERE s.GroupId=@GroupId", cmd => cmd.CreateParameter("@GroupId", DbType.Guid, groupId));
        }

        private static void CreateKioskParameters(DbCommand cmd, Guid id, Kiosk kiosk)
        {
            cmd.CreateParameter("@Id", DbType.Guid, id);
            cmd.CreateParameter("@SiteId", DbType.Guid, kiosk.Site.Id);
            cmd.CreateParameter("@Name", DbType.String, kiosk.Name);
            cmd.CreateParameter("@Description", DbType.String, kiosk.Description);
            cmd.CreateParameter("@DeviceTypeId", DbType.Int32, kiosk.DeviceType.Id);
            cmd.CreateParameter("@TimeOut", DbType.Int32, kiosk.Timeout);
            cmd.CreateParameter("@AdminPIN", DbType.String, kiosk.AdminPin);
            cmd.CreateParameter("@DisplaySummaryScreen", DbType.Boolean, kiosk.DisplaySummaryScreen);
            cmd.CreateParameter("@AdjustActivities", DbType.Boolean, kiosk.AdjustActivities);
            cmd.CreateParameter("@AutoViewUnreadMessages", DbType.Boolean, kiosk.AutoViewUnreadMessages);
            cmd.CreateParameter("@EnableAvailabilityFunctions", DbType.Boolean, kiosk.EnableAvailabilityFunctions);
            cmd.CreateParameter("@AllowMinimise", DbType.Boolean, kiosk.AllowMinimise);
            cmd.CreateParameter("@PromptBreakTypes", DbType.Boolean, kiosk.PromptBreakTypes);
            cmd.CreateParameter("@PaperSize", DbType.Int32, kiosk.PaperSize);
            cmd.CreateParameter("@IsGenericTextPrinter", DbType.Boolean, kiosk.IsGenericTextPrinter);
            cmd.CreateParameter("@PrintSchedules", DbType.Boolean, kiosk.PrintSchedules);
            cmd.CreateParameter("@PrintActuals", DbType.Boolean, kiosk.PrintActuals);
            cmd.CreateParameter("@LastPoll", DbType.DateTime, kiosk.LastPoll.NullIfDefault());
        }

        public void Create(Kiosk kiosk)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                kiosk.Id = Guid.NewGuid().ToComb();

                this.Execute("INSERT INTO KioskParam (" + Columns.ColumnSelectList() + ") VALUES (" +
                                string.Join(", ", Columns.Select(o => "@" + o).ToArray()) + ")", cmd => CreateKioskParameters(cmd, kiosk.Id, kiosk));

                SaveKioskParts(kiosk);
                scope.Complete();
            }
        }

        public void Update(Guid id, Kiosk kiosk)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                this.Execute("UPDATE KioskParam SET " +
                                string.Join(", ", Columns.Where(o => o != "Id").Select(o => o + "=@" + o).ToArray()) +
                                " WHERE Id=@Id", cmd => CreateKioskParameters(cmd, id, kiosk));

                SaveKioskParts(kiosk);
                scope.Complete();
            }
        }

        /// <summary>
        /// Saves what belongs to the kiosk besides its own row: its readers, its grace period (or
        /// removes it when the kiosk no longer has its own) and the areas clocked into there.
        /// </summary>
        private void SaveKioskParts(Kiosk kiosk)
        {
            UareuDbManager uareuManager = new UareuDbManager(ConnectionString);
            kiosk.FingerprintReader.KioskId = kiosk.Id;
            if (kiosk.FingerprintReader.Id == Guid.Empty)
            {
                uareuManager.Create(kiosk.FingerprintReader);
            }
            else
            {
                uareuManager.Update(kiosk.FingerprintReader.Id, kiosk.FingerprintReader);
            }

            kiosk.ProxyReader.KioskId = kiosk.Id;
            SaveProxy(kiosk.ProxyReader);

            GracePeriodDbManager gracePeriodManager = new GracePeriodDbManager(ConnectionString);
            if (kiosk.GracePeriod.ReferenceCode == GracePeriodReferenceCode.Kiosk)
            {
                kiosk.GracePeriod.ReferenceId = kiosk.Id;
                gracePeriodManager.LinkGracePeriod(kiosk.GracePeriod);
            }
            else
            {
                gracePeriodManager.Delete(kiosk.Id, GracePeriodReferenceCode.Kiosk);
            }

            DeleteKioskAreas(kiosk.Id);
            foreach (Area area in kiosk.KioskAreas)
            {
                AddKioskArea(kiosk.Id, area.Id);
            }
        }

        private void SaveProxy(Proxy proxy)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "DELETE FROM Proxy WHERE KioskId=@KioskId";
                        cmd.CreateParameter("@KioskId", DbType.Guid, proxy.KioskId);
                        cmd.ExecuteNonQuery();
                    }

                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "INSERT INTO Proxy (" + ProxyColumns.ColumnSelectList() + ") VALUES (" +
                            string.Join(", ", ProxyColumns.Select(o => "@" + o).ToArray()) + ")";
                        cmd.CreateParameter("@KioskId", DbType.Guid, proxy.KioskId);
                        cmd.CreateParameter("@Port", DbType.Int32, proxy.Port);
                        cmd.CreateParameter("@BaudRate", DbType.Int32, proxy.BaudRate);
                        cmd.CreateParameter("@Parity", DbType.Int32, proxy.Parity);
                        cmd.CreateParameter("@DataBit", DbType.Int32, proxy.DataBit);
                        cmd.CreateParameter("@StopBit", DbType.Int32, proxy.StopBit);
                        cmd.CreateParameter("@Timeout", DbType.Int32, proxy.Timeout);
                        cmd.CreateParameter("@RXBufferThreshold", DbType.Int32, proxy.RXBufferThreshold);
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
        /// Removes the kiosk with its areas, readers and grace period.
        /// </summary>
        public void Delete(Guid id)
        {
            log.DebugFormat("Deleting kiosk {0}", id);
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                DeleteKioskAreas(id);
                new UareuDbManager(ConnectionString).DeleteKioskUareU(id);
                new GracePeriodDbManager(ConnectionString).Delete(id, GracePeriodReferenceCode.Kiosk);

                using (DbConnection conn = GetConnection())
                {
                    conn.Open();
                    try
                    {
                        using (DbCommand cmd = conn.CreateDefaultCommand())
                        {
                            cmd.CommandText = "DELETE FROM Proxy WHERE KioskId=@Id";
                            cmd.CreateParameter("@Id", DbType.Guid, id);
                            cmd.ExecuteNonQuery();
                        }

                        using (DbCommand cmd = conn.CreateDefaultCommand())
                        {
                            cmd.CommandText = "DELETE FROM KioskParam WHERE Id=@Id";
                            cmd.CreateParameter("@Id", DbType.Guid, id);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    finally
                    {
                        conn.Close();
                    }
                }

                scope.Complete();
            }
        }

        public void DeleteKioskAreas(Guid kioskId)
        {
            this.Execute("DELETE FROM KioskArea WHERE KioskId=@KioskId", cmd => cmd.CreateParameter("@KioskId", DbType.Guid, kioskId));
        }

        public void AddKioskArea(Guid kioskId, Guid areaId)
        {
            this.Execute("INSERT INTO KioskArea (KioskId, AreaId) VALUES (@KioskId, @AreaId)", cmd =>
            {
                cmd.CreateParameter("@KioskId", DbType.Guid, kioskId);
                cmd.CreateParameter("@AreaId", DbType.Guid, areaId);
            });
        }

        /// <summary>
        /// The kiosk's own settings: the Config rows of its site's group under its configuration
        /// name.
        /// </summary>
        public IConfiguration RetrieveKioskConfiguration(Kiosk kiosk)
        {
            return new WorkforceDatabaseConfiguration(ConnectionString, kiosk.Site.GroupId, kiosk.ConfigurationName);
        }

        /// <summary>
        /// Stores the settings of config as the group's configuration of the given name: the keys
        /// config holds are written, the others removed.
        /// </summary>
        public void ConfigureKiosk(IConfiguration config, string configurationName, Guid groupId)
        {
            WorkforceDatabaseConfiguration stored = new WorkforceDatabaseConfiguration(ConnectionString, groupId, configurationName);
            List<string> keys = config.GetKeys().ToList();

            foreach (string key in stored.GetKeys().ToList())
            {
                if (!keys.Contains(key))
                {
                    stored.ClearProperty(key);
                }
            }

            foreach (string key in keys)
            {
                stored.SetProperty(key, config.GetProperty(key));
            }

            stored.Save();
        }

        public string RetrieveServerVersion()
        {
            throw new NotSupportedException();
        }

        public DateTime RetrieveServerUTCTime()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<RosterDetailSummary> RetrieveRosterSummary(Guid employeeId, DateTime weekending, bool isScheduled)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<DateTime> RetrieveEmployeeRosterDates(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid siteId, string name)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Kiosk> Retrieve(string name)
        {
            throw new NotSupportedException();
        }

        public void DeleteKioskArea(Guid kioskId, Guid areaId)
        {
            throw new NotSupportedException();
        }
    }
}
