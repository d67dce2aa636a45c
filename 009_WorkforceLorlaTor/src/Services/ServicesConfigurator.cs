using System;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity;

namespace Workforce.LorlaTor.Services
{
    /// <summary>
    /// Registers the services of this part (the data managers and the other service classes) under
    /// each of their Workforce.LorlaTor interfaces. A class that has a parameterless constructor is
    /// built with it (the managers read the global connection); the others get their parameters
    /// from the container, through a constructor that takes no connection string where they have one.
    /// </summary>
    public class ServicesConfigurator : IUnityContainerConfigurator
    {
        public void Configure(IUnityContainer destination)
        {
            destination.RegisterTypes(
                AllClasses.FromAssemblies(typeof(ServicesConfigurator).Assembly)
                    .Where(t => t.Namespace != null && t.Namespace.StartsWith("Workforce.LorlaTor.Services", StringComparison.Ordinal)),
                t => t.GetInterfaces().Where(i => i.Namespace != null && i.Namespace.StartsWith("Workforce.LorlaTor", StringComparison.Ordinal)),
                WithName.Default,
                WithLifetime.Transient,
                t => t.GetConstructor(Type.EmptyTypes) != null ? new InjectionMember[] { new InjectionConstructor() } : ConstructorWithoutConnectionString(t),
                true);
        }

        /// <summary>
        /// The longest constructor that takes no connection string (the class then reads the global
        /// one), where a class has such a constructor.
        /// </summary>
        private static InjectionMember[] ConstructorWithoutConnectionString(Type type)
        {
            ConstructorInfo constructor = type.GetConstructors()
                .Where(c => c.GetParameters().All(p => p.ParameterType != typeof(string)))
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            return constructor == null
                ? new InjectionMember[0]
                : new InjectionMember[] { new InjectionConstructor(constructor.GetParameters().Select(p => (object)p.ParameterType).ToArray()) };
        }
    }
}
