using System;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The program's container on the SQL Server stand-in's database (WFM_DB_CONNECTION), with a
    /// session for a new group logged in as the support user, whose group may do everything. A test
    /// registers its test view over the form (Container.RegisterInstance) and resolves the presenter.
    /// </summary>
    public sealed class ProgramFixture
    {
        public ProgramFixture()
        {
            string connection = Environment.GetEnvironmentVariable("WFM_DB_CONNECTION");
            if (string.IsNullOrEmpty(connection))
            {
                throw new InvalidOperationException("WFM_DB_CONNECTION is not set: start the database with stubs/SqlServerStandIn/start-db.sh");
            }

            BaseDBManager.GlobalProvider = "SqlServerStandIn";
            BaseDBManager.GlobalConnectionString = connection;
            GroupId = Guid.NewGuid();
            User = new SecurityUser(SecurityUser.SupportUser.Id, SecurityUser.SupportUser.UserName, true);
            User.Group = new SecurityGroup(SecurityGroup.AdminGroup.Id, SecurityGroup.AdminGroup.Description);
            User.Group.AccessKey = Enumerable.Repeat((byte)0xFF, User.Group.AccessKey.Length).ToArray();
            Container = Program.CreateContainer();
            Program.StartSession(Container, GroupId, User);
        }

        public UnityContainer Container { get; private set; }

        public Guid GroupId { get; private set; }

        public SecurityUser User { get; private set; }

        /// <summary>
        /// A session of a new group whose payroll product is the one given, as the Registration
        /// screen saves it.
        /// </summary>
        public IUnityContainer SessionWithProduct(PayrollInterfaceType product)
        {
            return SessionWithProduct(product, Guid.NewGuid());
        }

        /// <summary>
        /// A session of the group given, whose payroll product is the one given, as the Registration
        /// screen saves it.
        /// </summary>
        public IUnityContainer SessionWithProduct(PayrollInterfaceType product, Guid groupId)
        {
            var settings = new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, groupId);
            settings.SetProperty(SiteSettingConfigSwitches.InterfaceApplicationId, (int)product);
            settings.Save();
            IUnityContainer session = Container.CreateChildContainer();
            Program.StartSession(session, groupId, User);
            return session;
        }
    }

    [CollectionDefinition("Program")]
    public sealed class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
