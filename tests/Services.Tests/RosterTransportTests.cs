using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.LorlaTor.Services.Rosters.Formatter;
using Workforce.LorlaTor.Services.Rosters.Transport;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// A week's roster sent as the roster export screen sends it, by each transport, and received
    /// by the stand-in of its host: mail by the SMTP sink, SMS by the Zen stand-in, the web
    /// upload by the roster upload web server, and files on disk.
    /// </summary>
    public class RosterTransportTests
    {
        [Fact]
        public void RosterIsMailedToTheEmployee()
        {
            var week = new RosterWeek();
            using (var smtp = new StandIn("smtp_sink.py"))
            {
                var formatter = new CompositeFormatter();
                formatter.AddFormatter(new EmailHtmlFormatter());
                formatter.AddFormatter(new EmailPlainTextFormatter());

                var results = week.Export(formatter, new SmtpTransport(RosterWeek.MailSettings(smtp)), RosterExportMode.Composite, false);

                Assert.Equal(RosterExportStatus.Sent, results.Single().Status);
                string mail = Mail.Read(smtp.Received("*.eml").Single());
                Assert.Contains("X-Sink-Rcpt-To: <ann.lee@example.com>", mail);
                Assert.Contains("Subject: Roster for", mail);
                Assert.Contains("text/plain", mail);
                Assert.Contains("text/html", mail);
                Assert.Contains("09:00", mail);
                Assert.Contains("20:00", mail);
            }
        }

        [Fact]
        public void RosterIsTextedThroughTheMailGateway()
        {
            var week = new RosterWeek();
            using (var smtp = new StandIn("smtp_sink.py"))
            {
                BaseConfiguration config = RosterWeek.MailSettings(smtp);
                config.SetProperty(SiteSettingConfigSwitches.SmsEmailAddress, "sms@harbourhotel.example.com");
                config.SetProperty(SiteSettingConfigSwitches.SmsDomain, "sms.example.net");
                config.SetProperty(SiteSettingConfigSwitches.SmsPassword, "s3cret");

                var results = week.Export(new SmsTextFormatter(), new SMSEmailGatewayTransport(config), RosterExportMode.Composite, true);

                Assert.Equal(RosterExportStatus.Sent, results.Single().Status);
                string mail = Mail.Read(smtp.Received("*.eml").Single());
                Assert.Contains("X-Sink-Rcpt-To: <0400111222@sms.example.net>", mail);
                Assert.Contains("Subject: [s3cret]", mail);
                Assert.Contains("Mon 09/06 09:00 - 17:00 Bar", mail);
            }
        }

        [Fact]
        public void RosterIsTextedThroughZen()
        {
            var week = new RosterWeek();
            using (var zen = new StandIn("zen_services.py"))
            {
                var config = new BaseConfiguration();
                config.SetProperty(SiteSettingConfigSwitches.ZenSmsUrl, zen.Address + "/sms");
                config.SetProperty(SiteSettingConfigSwitches.ZenGlobalSerialNumber, "ZEN-0042");
                config.SetProperty(SiteSettingConfigSwitches.ZenGlobalSiteNumber, "7");

                var results = week.Export(new SmsTextFormatter(), new SmsZenGlobalTransport(config), RosterExportMode.Composite, true);

                Assert.Equal(RosterExportStatus.Sent, results.Single().Status);
                JObject fields = (JObject)JObject.Parse(File.ReadAllText(zen.Received("*.json").Single()))["fields"];
                Assert.Equal("SENDSMS", (string)fields["dataType"]);
                Assert.Equal("ZEN-0042", (string)fields["SerialNumber"]);
                Assert.Equal("7", (string)fields["site"]);
                string[] sms = ((string)fields["dataUnit"]).Split('|');
                Assert.Equal("0400111222", sms[1]);
                Assert.Contains("Thu 12/06 12:00 - 20:00 Bar", sms[2]);
                Assert.Equal(new[] { "Ann", "Lee" }, sms.Skip(3).Take(2));
            }
        }

        [Fact]
        public void RosterIsUploadedToTheWebServer()
        {
            var week = new RosterWeek();
            string parent = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(parent, "rosters.harbourhotel.example.com");
            using (var web = new StandIn("roster_upload.py"))
            try
            {
                var config = new BaseConfiguration();
                config.SetProperty(SiteSettingConfigSwitches.RosterUploadUrl, web.Address);
                config.SetProperty(SiteSettingConfigSwitches.RosterUrlDomain, folder);

                var results = week.Export(new HtmlStandardFormatter(), new GarlaZaWebExportTransport(config), RosterExportMode.Single, false);

                Assert.Equal(RosterExportStatus.Sent, results.Single().Status);
                string page = File.ReadAllText(Directory.GetFiles(Path.Combine(web.Folder, "1")).Single());
                Assert.Contains("Lee", page);
                Assert.Contains("12:00", page);
                Assert.False(Directory.Exists(folder));
                Assert.False(File.Exists(folder + ".zip"));
            }
            finally
            {
                if (Directory.Exists(parent)) Directory.Delete(parent, true);
            }
        }

        [Fact]
        public void RosterIsSavedToDisk()
        {
            var week = new RosterWeek();
            string folder = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var formatter = new CompositeFormatter();
                formatter.AddFormatter(new EmailHtmlFormatter());
                formatter.AddFormatter(new EmailPlainTextFormatter());

                var results = week.Export(formatter, new SaveToDiskTransport(folder), RosterExportMode.Composite, false);

                Assert.Equal(RosterExportStatus.Sent, results.Single().Status);
                Assert.Equal(new[] { "2025-06-15_Lee, Ann.html", "2025-06-15_Lee, Ann.txt" },
                    Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(o => o));
                Assert.Contains("17:00", File.ReadAllText(Path.Combine(folder, "2025-06-15_Lee, Ann.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
