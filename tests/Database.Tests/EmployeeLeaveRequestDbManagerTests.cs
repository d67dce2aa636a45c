using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Employees' leave requests as the leave request list shows them, approves and denies them.
    /// </summary>
    [Collection("Database")]
    public class EmployeeLeaveRequestDbManagerTests
    {
        private static IEmployeeLeaveRequestManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<IEmployeeLeaveRequestManager>();
        }

        private static Guid NewEmployee(Guid groupId, Guid areaId, string firstName)
        {
            Guid employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, PayrollCode, FirstName, LastName, DefaultAreaId, WorkTypeId) VALUES (@p0, @p1, 'E1', @p2, 'Smith', @p3, 1)",
                employeeId, groupId, firstName, areaId);
            return employeeId;
        }

        private static SecurityUser NewUser(string userName, bool areaSecurity)
        {
            var user = new SecurityUser(Guid.NewGuid(), userName, false);
            DatabaseFixture.Execute("INSERT INTO SecUser (Id, UserName, AreaSecurity) VALUES (@p0, @p1, @p2)", user.Id, userName, areaSecurity ? 1 : 0);
            return user;
        }

        private static EmployeeLeaveRequest NewRequest(Guid groupId, Guid employeeId, int dayTypeId)
        {
            return new EmployeeLeaveRequest
            {
                GroupId = groupId,
                Employee = new Employee(employeeId),
                DayType = new DayType { Id = dayTypeId },
                RequestedDateTime = new DateTime(2024, 6, 20, 9, 30, 0),
                FromDateTime = new DateTime(2024, 7, 1),
                ToDateTime = new DateTime(2024, 7, 3),
                RequestReason = "Family holiday"
            };
        }

        [Fact]
        public void RequestsAreListedApprovedAndDenied()
        {
            IEmployeeLeaveRequestManager manager = Manager();
            Guid groupId = Guid.NewGuid();
            Guid areaId = Guid.NewGuid();
            int annualLeave = new Random().Next(1000, int.MaxValue);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Bar staff')", areaId, groupId);
            DatabaseFixture.Execute("INSERT INTO DayType (Id, Description, IsLeave, IsLeavePaid) VALUES (@p0, @p1, 1, 1)", annualLeave, "Annual leave " + annualLeave);
            Guid bob = NewEmployee(groupId, areaId, "Bob");
            SecurityUser manager1 = NewUser("manager1", false);

            EmployeeLeaveRequest request = NewRequest(groupId, bob, annualLeave);
            manager.Save(request);
            Assert.NotEqual(Guid.Empty, request.Id);

            EmployeeLeaveRequest read = manager.RetrieveList(groupId, manager1).Single();
            Assert.Equal(new object[] { request.Id, EmployeeLeaveRequestApprovalStatus.Unapproved, new DateTime(2024, 7, 1), new DateTime(2024, 7, 3), "Family holiday" },
                new object[] { read.Id, read.ApprovalStatus, read.FromDateTime, read.ToDateTime, read.RequestReason });
            Assert.Equal(new object[] { bob, "Bob", areaId, 1 }, new object[] { read.Employee.Id, read.Employee.FirstName, read.Employee.DefaultArea.Id, read.Employee.WorkType.Id });
            Assert.Equal(new object[] { "Annual leave " + annualLeave, true }, new object[] { read.DayType.Description, read.DayType.IsLeavePaid });
            Assert.Null(read.Approver);

            read.Approve(manager1);
            manager.Save(read);
            read = manager.RetrieveList(groupId, manager1).Single();
            Assert.Equal(EmployeeLeaveRequestApprovalStatus.Approved, read.ApprovalStatus);
            Assert.Equal("manager1", read.Approver.UserName);
            Assert.Equal(DateTime.Today, read.ApprovalDateTime.Date);

            EmployeeLeaveRequest other = NewRequest(groupId, bob, annualLeave);
            manager.Save(other);
            other.Deny("Short staffed", manager1);
            manager.Save(other);
            read = manager.RetrieveList(groupId, manager1).Single(o => o.Id == other.Id);
            Assert.Equal(new object[] { EmployeeLeaveRequestApprovalStatus.Denied, "Short staffed", manager1.Id },
                new object[] { read.ApprovalStatus, read.DenialReason, read.Approver.Id });
            Assert.Equal(EmployeeLeaveRequestApprovalStatus.Approved, manager.RetrieveList(groupId, manager1).Single(o => o.Id == request.Id).ApprovalStatus);
        }

        [Fact]
        public void AUserSeesTheGroupsRequestsOfTheEmployeesInTheirDepartmentsOnly()
        {
            IEmployeeLeaveRequestManager manager = Manager();
            Guid groupId = Guid.NewGuid();
            Guid bar = Guid.NewGuid();
            Guid kitchen = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Bar')", bar, groupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Kitchen')", kitchen, groupId);
            EmployeeLeaveRequest barRequest = NewRequest(groupId, NewEmployee(groupId, bar, "Bob"), 1);
            EmployeeLeaveRequest kitchenRequest = NewRequest(groupId, NewEmployee(groupId, kitchen, "Kim"), 1);
            manager.Save(barRequest);
            manager.Save(kitchenRequest);

            SecurityUser barManager = NewUser("barmanager", true);
            DatabaseFixture.Execute("INSERT INTO SecUserDepartment (SecUserId, AreaId) VALUES (@p0, @p1)", barManager.Id, bar);
            Assert.Equal(new[] { barRequest.Id }, manager.RetrieveList(groupId, barManager).Select(o => o.Id));

            SecurityUser everyArea = NewUser("allareas", false);
            Assert.Equal(2, manager.RetrieveList(groupId, everyArea).Count());
            Assert.Empty(manager.RetrieveList(Guid.NewGuid(), everyArea));
        }
    }
}
