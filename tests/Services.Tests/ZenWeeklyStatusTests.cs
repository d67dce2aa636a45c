using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Exports.ZenWeeklyStatus;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The weekly wage status sent to Zen: the day's wages of point of sale users are collected per
    /// Zen site (two shifts of one user on one day add up) and each site's file is posted to the
    /// Zen upload service.
    /// </summary>
    public class ZenWeeklyStatusTests
    {
        [Fact]
        public void WeeklyStatusIsSentToZen()
        {
            DateTime monday = new DateTime(2025, 6, 9);
            var wages = new ZenWageCollection();
            wages.AddWageRecord("ZEN-0042", 7, new ZenWageRecord { RosterDetailDate = monday.AddHours(9), SolvevioUserId = 12, SolvevioSiteId = 3, SolvevioLocationId = 1, WageCost = 100m, HoursWorked = 4m });
            wages.AddWageRecord("ZEN-0042", 7, new ZenWageRecord { RosterDetailDate = monday.AddHours(18), SolvevioUserId = 12, SolvevioSiteId = 3, SolvevioLocationId = 1, WageCost = 62.5m, HoursWorked = 2.5m });
            wages.AddWageRecord("ZEN-0042", 7, new ZenWageRecord { RosterDetailDate = monday, SolvevioUserId = 15, SolvevioSiteId = 3, SolvevioLocationId = 1, WageCost = 80m, HoursWorked = 4m });
            wages.AddWageRecord("ZEN-0099", 2, new ZenWageRecord { RosterDetailDate = monday, SolvevioUserId = 12, SolvevioSiteId = 5, SolvevioLocationId = 2, WageCost = 50m, HoursWorked = 2m });

            using (var zen = new StandIn("zen_services.py"))
            {
                var config = new BaseConfiguration();
                config.SetProperty(SiteSettingConfigSwitches.ZenUploadUrl, zen.Address + "/upload");
                config.SetPropertySecure(SiteSettingConfigSwitches.ZenUploadPassword, "upload-secret");
                var sender = new ZenHttpSender(config);
                foreach (ZenGlobalIdentifier site in wages.Keys)
                {
                    var file = new StringBuilder();
                    foreach (ZenWageRecord wage in wages.Values(site))
                    {
                        file.AppendFormat(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd},{1},{2},{3},{4:0.00},{5:0.00}\r\n", wage.RosterDetailDate,
                            wage.SolvevioUserId, wage.SolvevioSiteId, wage.SolvevioLocationId, wage.HoursWorked, wage.WageCost);
                    }
                    sender.Send("wages-" + site.GlobalSiteId + ".csv", site, Encoding.ASCII.GetBytes(file.ToString()));
                }

                JObject[] posts = zen.Received("*.json").Select(o => JObject.Parse(File.ReadAllText(o))).ToArray();
                Assert.Equal(2, posts.Length);
                Assert.All(posts, o => Assert.Equal("RemoteSystemAccess", (string)o["user"]));
                Assert.All(posts, o => Assert.Equal("upload-secret", (string)o["password"]));
                JToken first = posts[0]["fields"];
                Assert.Equal("CommitFileAndProcess", (string)first["Command"]);
                Assert.Equal("ZEN-0042", (string)first["SerialNumber"]);
                Assert.Equal("7", (string)first["site"]);
                Assert.Equal("wages-7.csv", (string)first["file"]);
                Assert.Equal("2025-06-09,12,3,1,6.50,162.50\r\n2025-06-09,15,3,1,4.00,80.00\r\n", File.ReadAllText(Path.Combine(zen.Folder, "files", "wages-7.csv")));
                Assert.Equal("2025-06-09,12,5,2,2.00,50.00\r\n", File.ReadAllText(Path.Combine(zen.Folder, "files", "wages-2.csv")));
                Assert.Equal((string)first["dataLength"], ((string)first["Data"]).Length.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
