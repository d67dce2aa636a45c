using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Services;
using Workforce.Views.Core;

namespace WorkforceManagement
{
    /// <summary>
    /// Registers each form of the program under the view interface it is named after
    /// (IKioskListView -> KioskListView), and the settings screen's model of the site settings.
    /// </summary>
    public class ViewsConfigurator : IUnityContainerConfigurator
    {
        public void Configure(IUnityContainer destination)
        {
            destination.RegisterTypes(
                AllClasses.FromAssemblies(typeof(ViewsConfigurator).Assembly),
                WithMappings.FromMatchingInterface,
                WithName.Default,
                WithLifetime.Transient);
            destination.RegisterType<IConfigurationModel, ConfigurationModel>();
        }
    }
}
