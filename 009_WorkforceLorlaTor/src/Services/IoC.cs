using Microsoft.Practices.Unity;

namespace Workforce.LorlaTor.Services
{
    /// <summary>
    /// The program's one Unity container, through which presenters and services reach the
    /// managers and views registered by the IUnityContainerConfigurators. The program sets
    /// Container at start-up, before anything is resolved.
    /// </summary>
    public static class IoC
    {
        public static IUnityContainer Container { get; set; }

        public static T Resolve<T>()
        {
            return Container.Resolve<T>();
        }
    }
}
