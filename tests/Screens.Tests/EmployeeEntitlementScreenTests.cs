using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The pay entitlement codes of the group's payroll product, driven through the presenter as its
    /// form does: codes added, one changed and one removed, each checked by the product first.
    /// </summary>
    [Collection("Program")]
    public class EmployeeEntitlementScreenTests
    {
        private readonly ProgramFixture m_program;

        public EmployeeEntitlementScreenTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void CodesAreAddedChangedAndRemovedAsTheProductAllows()
        {
            IUnityContainer session = m_program.SessionWithProduct(PayrollInterfaceType.Preceda);
            string name = Guid.NewGuid().ToString("N").Substring(0, 4).ToUpperInvariant();
            var shown = new List<PayEntitlement>();
            EmployeeEntitlementPresenter attached = null;
            var doing = new ViewUser();
            var view = TestViews.Quiet<IEmployeeEntitlementView>()
                .On("AttachPresenter", a => { attached = (EmployeeEntitlementPresenter)a[0]; return null; })
                .On("Clear", a => { shown.Clear(); return null; })
                .On("AddEntitlement", a => { shown.Add((PayEntitlement)a[0]); return null; })
                .On("Remove", a => { shown.Remove((PayEntitlement)a[0]); return null; })
                .On("Display", a => doing.Does(() =>
                {
                    // Preceda's codes: one to six characters.
                    Assert.Equal("Entitlement code is a required field\nPlease provide some text, no longer than 6 characters", attached.ValidateEntitlementCode(string.Empty));
                    Assert.NotEmpty(attached.ValidateEntitlementCode("A" + name + "XY"));
                    Assert.Empty(attached.ValidateEntitlementCode("A" + name));

                    attached.AddPayEntitlement("A" + name);
                    attached.AddPayEntitlement("Z" + name);
                    attached.UpdatePayEntitlement(shown.Single(o => o.EntitlementCode == "A" + name), "B" + name);
                    attached.Delete(shown.Single(o => o.EntitlementCode == "Z" + name));
                }, true));
            session.RegisterInstance<IEmployeeEntitlementView>(view.Object);

            using (var presenter = session.Resolve<EmployeeEntitlementPresenter>())
            {
                presenter.Display();
            }

            doing.ThrowFailure();
            Assert.Equal(new[] { "B" + name }, session.Resolve<IPayrollInterface>().EntitlementManager.RetrieveOverrideList()
                .Select(o => o.EntitlementCode).Where(o => o.EndsWith(name, StringComparison.Ordinal)));
        }
    }
}
