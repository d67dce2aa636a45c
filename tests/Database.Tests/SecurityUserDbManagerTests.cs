using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class SecurityUserDbManagerTests
    {
        private static SecurityUser NewUser(ISecurityUserManager manager, Guid securityGroupId, bool isActive)
        {
            var user = new SecurityUser { UserName = "user " + Guid.NewGuid().ToString("N"), IsActive = isActive };
            user.Group.Id = securityGroupId;
            manager.Create(user);
            return user;
        }

        [Fact]
        public void UserIsCreatedChangedAndDeletedWithItsAreas()
        {
            var manager = ProgramContainer.Resolve<ISecurityUserManager>();
            Guid securityGroupId = Guid.NewGuid(), areaId = Guid.NewGuid(), departmentId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, Description) VALUES (@p0, 'Bar')", areaId);
            SecurityUser user = NewUser(manager, securityGroupId, true);
            SecurityUser inactive = NewUser(manager, securityGroupId, false);
            Assert.NotEqual(Guid.Empty, user.Id);
            Assert.True(manager.Exists(user.UserName));

            user.Email = "bar@example.org";
            user.PointOfSaleUser.Id = Guid.NewGuid();
            manager.Update(user.Id, user);
            manager.Update(user.Id, "hashed");
            manager.AddUserDepartment(user.Id, departmentId);
            manager.SetUserNotificationAreas(user.Id, new[] { new Area(areaId) });
            SecurityUser read = manager.Retrieve(user.Id);
            Assert.Equal(new object[] { "bar@example.org", "hashed", user.PointOfSaleUser.Id, 2 }, new object[] { read.Email, read.Password, read.PointOfSaleUser.Id, read.UpdateNumber });
            Assert.Equal(new[] { departmentId }, manager.RetrieveUserDepartments(user.Id));
            Assert.Equal("Bar", manager.RetrieveUserNotificationAreas(user.Id).Single().Description);
            Assert.Equal(new[] { user.Id }, manager.RetrieveInGroup(securityGroupId, false).Select(o => o.Id));
            Assert.Equal(2, manager.RetrieveInGroup(securityGroupId, true).Count());
            Assert.Contains(manager.RetrieveList(), o => o.Id == inactive.Id);

            manager.RemoveUserDepartments(user.Id);
            Assert.Empty(manager.RetrieveUserDepartments(user.Id));
            manager.Delete(user.Id);
            Assert.Null(manager.Retrieve(user.Id));
            Assert.False(manager.Exists(user.UserName));
            Assert.Empty(manager.RetrieveUserNotificationAreas(user.Id));
        }

        [Fact]
        public void UsersAreFoundByEmployeeAreaPointOfSaleAndLeaveApproval()
        {
            var manager = ProgramContainer.Resolve<ISecurityUserManager>();
            Guid groupId = Guid.NewGuid(), bar = Guid.NewGuid(), kitchen = Guid.NewGuid(), barEmployee = Guid.NewGuid(), kitchenEmployee = Guid.NewGuid();
            SecurityUser manager1 = NewUser(manager, Guid.NewGuid(), true), linked = NewUser(manager, Guid.NewGuid(), true);
            manager1.AreaSecurity = true;
            manager.Update(manager1.Id, manager1);
            manager.AddUserDepartment(manager1.Id, bar);
            DatabaseFixture.Execute("INSERT INTO Area (Id, GroupId, Description) VALUES (@p0, @p2, 'Bar'), (@p1, @p2, 'Kitchen')", bar, kitchen, groupId);
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, DefaultAreaId, SecUserId) VALUES (@p0, @p1, @p2, @p3)", barEmployee, groupId, bar, linked.Id);
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, DefaultAreaId) VALUES (@p0, @p1, @p2)", kitchenEmployee, groupId, kitchen);

            Assert.Equal(new[] { barEmployee }, manager.RetrieveReportUsers(manager1.Id));
            Assert.Contains(kitchenEmployee, manager.RetrieveReportUsers(linked.Id));
            Assert.Contains(manager.RetrieveList(barEmployee), o => o.Id == linked.Id);
            Assert.DoesNotContain(manager.RetrieveList(kitchenEmployee), o => o.Id == linked.Id);

            int posUserId = new Random().Next(1000, int.MaxValue);
            DatabaseFixture.Execute("INSERT INTO ifPointOfSaleUser (Id, UserId) VALUES (@p0, @p1)", Guid.NewGuid(), posUserId);
            Assert.Null(manager.RetrieveByPointOfSaleUserId(posUserId));
            DatabaseFixture.Execute("UPDATE SecUser SET PointOfSaleUserId = (SELECT Id FROM ifPointOfSaleUser WHERE UserId=@p0) WHERE Id=@p1", posUserId, linked.Id);
            Assert.Equal(linked.Id, manager.RetrieveByPointOfSaleUserId(posUserId).Id);

            DatabaseFixture.Execute("INSERT INTO EmployeeLeaveRequest (Id, GroupId, EmployeeId, DayTypeId, ApprovalStatus, ApproverId) VALUES (@p0, @p3, @p4, 0, @p1, @p2)",
                Guid.NewGuid(), (int)EmployeeLeaveRequestApprovalStatus.Denied, manager1.Id, groupId, barEmployee);
            Assert.False(manager.HasApprovedLeaveRequests(manager1.Id));
            DatabaseFixture.Execute("INSERT INTO EmployeeLeaveRequest (Id, GroupId, EmployeeId, DayTypeId, ApprovalStatus, ApproverId) VALUES (@p0, @p3, @p4, 0, @p1, @p2)",
                Guid.NewGuid(), (int)EmployeeLeaveRequestApprovalStatus.Approved, manager1.Id, groupId, barEmployee);
            Assert.True(manager.HasApprovedLeaveRequests(manager1.Id));
        }
    }
}
