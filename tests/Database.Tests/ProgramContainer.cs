using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Services;

namespace Database.Tests
{
    /// <summary>
    /// The data managers as the program gets them: from a container built by the program's
    /// ServicesConfigurator.
    /// </summary>
    public static class ProgramContainer
    {
        public static T Resolve<T>()
        {
            var container = new UnityContainer();
            new ServicesConfigurator().Configure(container);
            return container.Resolve<T>();
        }
    }
}
