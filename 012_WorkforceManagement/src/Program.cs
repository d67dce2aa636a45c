using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Presenters;

namespace WorkforceManagement
{
    /// <summary>
    /// The program's start: the database connection, the container of managers and views, the
    /// login, then the main window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // An exception that a screen does not catch is shown and the program goes on, as Windows
            // Forms' own dialog does on .NET Framework (Mono's Windows Forms would end the program).
            Application.ThreadException += (sender, e) => MessageBox.Show(MainWindow.Cause(e.Exception), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

            // A connection named by the environment (the start script's database) is saved first,
            // so that the connection is read as always, through the repository.
            string connection = Environment.GetEnvironmentVariable("WFM_DB_CONNECTION");
            if (!string.IsNullOrEmpty(connection))
            {
                WorkforceConnectionStringRepository.SetConnectionString(false, WorkforceConnectionStringRepository.WorkforceConnection, connection);
            }

            BaseDBManager.GlobalProvider = ConfigurationManager.AppSettings["DatabaseProvider"];
            BaseDBManager.GlobalConnectionString = WorkforceConnectionStringRepository.GetConnectionString();

            UnityContainer container = CreateContainer();

            Guid groupId;
            SecurityUser user;
            using (var login = IoC.Resolve<LoginPresenter>())
            {
                groupId = login.Login();
                user = login.ConnectedUser;
            }

            if (groupId == Guid.Empty || user == null)
            {
                return;
            }

            StartSession(container, groupId, user);
            Application.Run(new MainWindow());
        }

        /// <summary>
        /// The container of managers and views that the program and its presenters resolve from,
        /// handed to IoC.
        /// </summary>
        public static UnityContainer CreateContainer()
        {
            var container = new UnityContainer();
            foreach (IUnityContainerConfigurator configurator in new IUnityContainerConfigurator[] { new ServicesConfigurator(), new ViewsConfigurator() })
            {
                configurator.Configure(container);
            }

            IoC.Container = container;
            return container;
        }

        /// <summary>
        /// Registers what the login gave: the group's configuration, the user and the user's access.
        /// </summary>
        public static void StartSession(IUnityContainer container, Guid groupId, SecurityUser user)
        {
            container.RegisterInstance<IConfiguration>(ReadConfiguration(groupId));
            container.RegisterInstance(user);
            var securityManager = new SecurityManager(new WorkforcePermissionDictionary());
            securityManager.SetUserToken(new UserToken(user.Group.AccessKey, user.Id, user.UserName));
            container.RegisterInstance(securityManager);
        }

        /// <summary>
        /// The site settings of the logged-in group from the database, which the screens save; where
        /// it has no value, the logged-in group, then the settings file beside the program, then the
        /// defaults.
        /// </summary>
        private static IConfiguration ReadConfiguration(Guid groupId)
        {
            var defaults = new CompositeConfiguration();
            var session = new BaseConfiguration();
            session.AddProperty(SiteSettingConfigSwitches.GroupId, groupId);
            defaults.AddConfiguration(session);

            string settingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorkforceManagement.ini");
            if (File.Exists(settingsFile))
            {
                defaults.AddConfiguration(new IniConfiguration(settingsFile));
            }

            defaults.AddConfiguration(WorkforceDefaultConfiguration.DefaultConfiguration());
            return new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, groupId, defaults);
        }
    }
}
