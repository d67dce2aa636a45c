using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Services;

namespace WorkforceManagement
{
    /// <summary>
    /// Registers each form of the program under the view interface it is named after
    /// (IKioskListView -> KioskListView).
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
        }
    }
}
