using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Database;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Security groups, employee visas, the interface audit with its purge, and the accounts of the
    /// program's web service with their salted password hash.
    /// </summary>
    [Collection("Database")]
    public class AdministrationTests
    {
        [Fact]
        public void SecurityGroupIsKeptWithItsAccessKeyAndCountsItsUsers()
        {
            var manager = new SecurityGroupDbManager();
            var group = new SecurityGroup(Guid.Empty, "Supervisors " + Guid.NewGuid().ToString("N").Substring(0, 8));
            group.AccessKey[0] = 0xA5;
            group.AccessKey[127] = 0x01;
            manager.Create(group);
            Assert.True(manager.Exists(group.Description));

            SecurityGroup read = manager.Retrieve(group.Id);
            Assert.Equal(group.Description, read.Description);
            Assert.Equal(group.AccessKey, read.AccessKey);

            read.Description += " (night)";
            read.AccessKey[1] = 0x10;
            manager.Update(read.Id, read);
            Assert.Equal(1, read.UpdateNumber);
            SecurityGroup updated = manager.RetrieveList().Single(o => o.Id == group.Id);
            Assert.EndsWith("(night)", updated.Description);
            Assert.Equal(0x10, updated.AccessKey[1]);
            Assert.Equal(1, updated.UpdateNumber);
            Assert.True(manager.CountNumberOfGroups() >= 1);

            DatabaseFixture.Execute("INSERT INTO SecUser (Id, UserName, SecUserGroupId) VALUES (@p0, 'night.supervisor', @p1)", Guid.NewGuid(), group.Id);
            Assert.Equal(1, manager.CountNumberOfUsers(group.Id));
            Assert.True(manager.CountNumberOfUsers() >= 1);

            manager.Delete(group.Id);
            Assert.Null(manager.Retrieve(group.Id));
            Assert.False(manager.Exists(updated.Description));
        }

        [Fact]
        public void EmployeeVisasAreKeptPerGroup()
        {
            var manager = new EmployeeVisaDbManager();
            Guid groupId = Guid.NewGuid();
            var student = new EmployeeVisa { GroupId = groupId, Description = "Student", MaximumHoursPerWeek = 20, ExpiryMonths = 12 };
            var holiday = new EmployeeVisa { GroupId = groupId, Description = "Working holiday", MaximumHoursPerWeek = 38, ExpiryMonths = 6 };
            manager.Persist(student);
            manager.Persist(holiday);

            EmployeeVisa read = manager.Retrieve(student.Id);
            Assert.Equal(new[] { 20, 12 }, new[] { read.MaximumHoursPerWeek, read.ExpiryMonths });
            Assert.Equal(new[] { "Student", "Working holiday" }, manager.RetrieveList(groupId).Select(o => o.Description).OrderBy(o => o));

            student.MaximumHoursPerWeek = 24;
            manager.Persist(student);
            Assert.Equal(24, manager.Retrieve(student.Id).MaximumHoursPerWeek);

            manager.Delete(student.Id);
            Assert.Null(manager.Retrieve(student.Id));
            Assert.Single(manager.RetrieveList(groupId));
        }

        [Fact]
        public void InterfaceRunsAreAuditedAndOldRunsPurged()
        {
            DatabaseFixture.Execute("INSERT INTO InterfaceType (Id, Description) SELECT 77, 'Payroll export' WHERE NOT EXISTS (SELECT 1 FROM InterfaceType WHERE Id = 77)");
            var manager = new AuditDbManager();
            Func<DateTime, InterfaceAudit> run = time => new InterfaceAudit
            {
                InterfaceType = new InterfaceType { Id = 77 }, RunDateTime = time, RecordsProcessed = 3, RecordsSuccess = 2, RecordsFail = 1
            };
            InterfaceAudit recent = run(DateTime.Now.AddMinutes(-5));
            recent.AddLog("Exported Ada Lovelace");
            recent.AddLog("Charles Babbage has no payroll number");
            manager.Create(recent);
            InterfaceAudit old = run(DateTime.Now.AddDays(-40));
            old.AddLog("Exported Ada Lovelace");
            manager.Create(old);

            Assert.Equal(2, manager.RetrieveList(77, true).Count(o => o.Id == recent.Id || o.Id == old.Id));
            InterfaceAudit read = manager.RetrieveList(77, false).Single(o => o.Id == recent.Id);
            Assert.Equal("Payroll export", read.InterfaceType.Description);
            Assert.Equal(new[] { "Processed 3, Successfull 2, Failed 1", "Exported Ada Lovelace", "Charles Babbage has no payroll number" }, read.Logs);
            Assert.Contains(manager.RetrieveInterfaceType(), o => o.Id == 77);
            Assert.Contains(manager.RetrieveList(true), o => o.Id == old.Id);

            manager.Purge();
            Assert.Contains(manager.RetrieveList(77, true), o => o.Id == recent.Id);
            Assert.DoesNotContain(manager.RetrieveList(77, true), o => o.Id == old.Id);
        }

        [Fact]
        public void ServiceAccountPasswordIsStoredSaltedAndHashed()
        {
            var manager = new ServiceAuthenticationDbManager();
            string username = "kiosk-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var account = new ServiceAuthentication { Username = username, Password = "s3cret" };
            manager.Persist(account);

            ServiceAuthentication read = manager.Retrieve(username);
            Assert.Equal(account.Id, read.Id);
            Assert.Equal("s3cret".MD5("SALT_PLACEHOLDER"), read.Password);
            Assert.NotEqual("s3cret".MD5(string.Empty), read.Password);
            Assert.True(manager.Authenticate(username, "s3cret"));
            Assert.False(manager.Authenticate(username, "S3cret"));

            account.Password = "n3w-s3cret";
            manager.Persist(account);
            Assert.True(manager.Authenticate(username, "n3w-s3cret"));
            Assert.False(manager.Authenticate(username, "s3cret"));
            Assert.Equal(username, manager.Retrieve(account.Id).Username);
            Assert.Contains(manager.RetrieveList(), o => o.Id == account.Id);

            manager.Delete(account.Id);
            Assert.False(manager.Authenticate(username, "n3w-s3cret"));
        }
    }
}
