using System;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The payroll interface that the program's session gives the presenters: the product saved for
    /// the logged-in group, as the Registration screen saves it.
    /// </summary>
    [Collection("Program")]
    public class PayrollInterfaceSessionTests
    {
        private readonly ProgramFixture m_program;

        public PayrollInterfaceSessionTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void SessionGivesThePayrollInterfaceOfTheGroupsProduct()
        {
            IUnityContainer session = m_program.SessionWithProduct(PayrollInterfaceType.Xero);

            Assert.Equal((int)PayrollInterfaceType.Xero, session.Resolve<IPayrollInterface>().Identification.ApplicationId);
            Assert.IsType<XeroIdentification>(session.Resolve<IPayrollIdentification>());
        }

        /// <summary>
        /// Employees > Add before a product is chosen: the employee record needs the product's codes.
        /// </summary>
        [Fact]
        public void ScreenThatNeedsTheProductIsNotOpenedWhileNoneIsChosen()
        {
            IUnityContainer session = m_program.SessionWithProduct(PayrollInterfaceType.None);
            session.RegisterInstance<IEmployeeDetailsView>(TestViews.Quiet<IEmployeeDetailsView>().Object);

            var e = Assert.Throws<ResolutionFailedException>(() => session.Resolve<EmployeeDetailsPresenter>());
            Assert.Equal("No payroll product is chosen: choose it on Setup > Registration.", Assert.IsType<InvalidOperationException>(e.InnerException).Message);
        }
    }
}
