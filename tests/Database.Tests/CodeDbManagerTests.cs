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
    /// The editable code lists (duties, states, super funds, ...), through the ICodeManager of the
    /// program's container.
    /// </summary>
    [Collection("Database")]
    public class CodeDbManagerTests
    {
        private static ICodeManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<ICodeManager>();
        }

        [Fact]
        public void CodeIsInsertedListedChangedAndDeleted()
        {
            ICodeManager manager = Manager();
            Guid masterId = Guid.NewGuid();
            var second = new BaseCode { Description = "Bar" };
            var first = new BaseCode { Description = "Kitchen" };
            manager.Insert(masterId, second, 1);
            manager.Insert(masterId, first, 0);
            Assert.NotEqual(Guid.Empty, first.Id);
            Assert.True(first.IsStatic);

            Assert.Equal(new[] { "Kitchen", "Bar" }, manager.RetrieveList(masterId).Select(o => o.Description).ToArray());
            Assert.True(manager.RetrieveList(masterId).All(o => o.IsStatic && !o.IsNoLongerUsed));

            first.Description = "Kitchen hand";
            first.IsNoLongerUsed = true;
            manager.Update(masterId, first, 2);
            Assert.Equal(new[] { "Bar", "Kitchen hand" }, manager.RetrieveList(masterId).Select(o => o.Description).ToArray());
            Assert.Equal(new[] { "Bar" }, manager.RetrieveActiveList(masterId).Select(o => o.Description).ToArray());

            manager.Delete(first.Id);
            Assert.Equal(new[] { second.Id }, manager.RetrieveList(masterId).Select(o => o.Id).ToArray());
        }

        [Fact]
        public void CodesOfOneListAreNotListedUnderAnother()
        {
            ICodeManager manager = Manager();
            Guid fundsId = Guid.NewGuid();
            Guid statesId = Guid.NewGuid();
            string fundsDescription = "Funds " + fundsId.ToString("N").Substring(0, 8);
            DatabaseFixture.Execute("INSERT INTO CodesMaster (Id, Description, IsStatic) VALUES (@p0, @p1, 0)", fundsId, fundsDescription);
            DatabaseFixture.Execute("INSERT INTO CodesMaster (Id, Description, IsStatic) VALUES (@p0, @p1, 1)", statesId, "States " + statesId.ToString("N").Substring(0, 8));
            var fund = new BaseCode { Description = "HostPlus" };
            var state = new BaseCode { Description = "Victoria" };
            manager.Insert(fundsId, fund, 0);
            manager.Insert(statesId, state, 0);

            Assert.Equal(new[] { fund.Id }, manager.RetrieveList(fundsId).Select(o => o.Id).ToArray());
            Assert.Equal(new[] { state.Id }, manager.RetrieveActiveList(statesId).Select(o => o.Id).ToArray());
            Assert.Equal(new[] { fund.Id }, manager.RetrieveList(fundsDescription).Select(o => o.Id).ToArray());

            Assert.Contains(manager.RetrieveMasterList(false), o => o.Id == fundsId && o.Description == fundsDescription);
            Assert.Contains(manager.RetrieveMasterList(false), o => o.Id == NonStaticCode.SuperFunds && o.Description == "Super Funds");
            Assert.DoesNotContain(manager.RetrieveMasterList(false), o => o.Id == statesId);
            Assert.Contains(manager.RetrieveMasterList(true), o => o.Id == statesId);
        }

        [Fact]
        public void CodeNamedByAShiftOrAnAdjustmentIsLinked()
        {
            ICodeManager manager = Manager();
            var duty = new BaseCode { Description = "Cellar" };
            var reason = new BaseCode { Description = "Late" };
            manager.Insert(Guid.NewGuid(), duty, 0);
            manager.Insert(Guid.NewGuid(), reason, 0);
            Assert.False(manager.IsLinked(duty.Id));
            Assert.False(manager.IsLinked(reason.Id));

            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, SchedDutyCodeId) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), Guid.NewGuid(), duty.Id);
            DatabaseFixture.Execute("INSERT INTO AuditTAAdjustments (Id, AdjustReasonId) VALUES (@p0, @p1)", Guid.NewGuid(), reason.Id);
            Assert.True(manager.IsLinked(duty.Id));
            Assert.True(manager.IsLinked(reason.Id));
        }
    }
}
