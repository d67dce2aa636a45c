using Microsoft.Practices.Unity;

namespace Workforce.LorlaTor.Services
{
    /// <summary>
    /// Describes a component that registers its types with a Unity container.
    /// </summary>
    public interface IUnityContainerConfigurator
    {
        void Configure(IUnityContainer destination);
    }
}
