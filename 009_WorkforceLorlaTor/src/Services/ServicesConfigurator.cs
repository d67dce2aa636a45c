using System;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Adp;
using Workforce.LorlaTor.Services.PayrollInterfaces.Attache;
using Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator;
using Workforce.LorlaTor.Services.PayrollInterfaces.Greentree;
using Workforce.LorlaTor.Services.PayrollInterfaces.InfoTel;
using Workforce.LorlaTor.Services.PayrollInterfaces.Meridian;
using Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight;
using Workforce.LorlaTor.Services.PayrollInterfaces.PayGlobal;
using Workforce.LorlaTor.Services.PayrollInterfaces.Payline;
using Workforce.LorlaTor.Services.PayrollInterfaces.Tabs;
using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;
using Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;
using Workforce.LorlaTor.Services.Solvevio;

namespace Workforce.LorlaTor.Services
{
    /// <summary>
    /// Registers the services of this part (the data managers and the other service classes) under
    /// each of their Workforce.LorlaTor interfaces. A class that has a parameterless constructor is
    /// built with it (the managers read the global connection); the others get their parameters
    /// from the container, through a constructor that takes no connection string where they have one.
    /// The payroll interface and identification are those of the payroll product chosen on the
    /// Registration screen (the group's setting ifApplicationId), read when they are resolved, the
    /// configuration being registered only after the login. The classes that work on the Solvevio
    /// point of sale's database get its connection, which Solvevio's data link file names
    /// (BaseDBManager.SolvevioUdl).
    /// </summary>
    public class ServicesConfigurator : IUnityContainerConfigurator
    {
        public void Configure(IUnityContainer destination)
        {
            destination.RegisterTypes(
                AllClasses.FromAssemblies(typeof(ServicesConfigurator).Assembly)
                    .Where(t => t.Namespace != null && t.Namespace.StartsWith("Workforce.LorlaTor.Services", StringComparison.Ordinal)),
                t => t.GetInterfaces().Where(i => i.Namespace != null && i.Namespace.StartsWith("Workforce.LorlaTor", StringComparison.Ordinal)
                                                  && i != typeof(IPayrollInterface) && i != typeof(IPayrollIdentification)),
                WithName.Default,
                WithLifetime.Transient,
                t => t.GetConstructor(Type.EmptyTypes) != null ? new InjectionMember[] { new InjectionConstructor() } : ConstructorWithoutConnectionString(t),
                true);

            string solvevio = UdlReader.LoadUdl(BaseDBManager.SolvevioUdl).ToString();
            foreach (Type type in new[] { typeof(SolvevioDataImporter), typeof(HourlyRevenueImporter), typeof(SolvevioUserSynchroniser), typeof(SolvevioMessageDbManager) })
            {
                destination.RegisterType(type, new InjectionConstructor(type.GetConstructors().Single().GetParameters()
                    .Select(p => p.ParameterType == typeof(string) ? solvevio : (object)p.ParameterType).ToArray()));
            }

            destination.RegisterType<IPayrollIdentification>(new InjectionFactory(c => PayrollProduct(c).Item1));
            destination.RegisterType<IPayrollInterface>(new InjectionFactory(c =>
            {
                var product = PayrollProduct(c);
                return new BasePayrollInterface(c.Resolve<IConfiguration>(), product.Item1, product.Item2, product.Item3,
                    c.Resolve<IPayItemManager>(), c.Resolve<IDepartmentCodeManager>(), c.Resolve<IEmployeeCodeManager>(),
                    c.Resolve<IPayEntitlementManager>(), c.Resolve<IPaySummaryManager>(), c.Resolve<IPayRevenueManager>(),
                    c.Resolve<IPayPeriodManager>(), c.Resolve<ILocationCodeManager>(), c.Resolve<IItemCodeManager>(),
                    c.Resolve<IPayImportManager>(), c.Resolve<IEmployeeManager>());
            }));
        }

        /// <summary>
        /// What the screens that need the payroll product say while none is chosen.
        /// </summary>
        public const string NoPayrollProduct = "No payroll product is chosen: choose it on Setup > Registration.";

        /// <summary>
        /// The identification, code validator and code generator of the chosen payroll product; while
        /// no product is chosen (0) they cannot be composed.
        /// </summary>
        private static Tuple<IPayrollIdentification, IPayrollCodeValidator, IPayrollCodeGenerater> PayrollProduct(IUnityContainer container)
        {
            switch ((PayrollInterfaceType)container.Resolve<IConfiguration>().GetInt(SiteSettingConfigSwitches.InterfaceApplicationId, 0))
            {
                case PayrollInterfaceType.MyobPowerPay:
                    return Product(new MyobPowerPayIdentification(), new MyobPowerPayCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.Preceda:
                    return Product(new Preceda(), new PrecedaCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.WageEasy:
                    return Product(new WageEasyIdentification(), new WageEasyCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.MyobAccountRightPremier:
                    return Product(new MyobAccountRightPremierIdentification(), new MyobPremiereCodeValidator(), new MyobAccountRightCodeGenerator());
                case PayrollInterfaceType.Payline:
                    return Product(new PaylineIdentification(), new PaylineCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.MyobAccountRightPlus:
                    return Product(new MyobAccountRightPlusIdentification(), new DefaultCodeValidator(), new MyobAccountRightCodeGenerator());
                case PayrollInterfaceType.Tabs:
                    return Product(new TabsIdentification(), new DefaultCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.ADP:
                    return Product(new AdpIdentification(), new DefaultCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.Greentree:
                    return Product(new GreentreeIdentification(), new DefaultCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.PayGlobal:
                    return Product(new PayGlobalIdentification(), new DefaultCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.Xero:
                    return Product(new XeroIdentification(), new DefaultCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.Attache:
                    return Product(new AttacheIdentification(), new AttacheCodeValidator(), new AttacheCodeGenerator());
                case PayrollInterfaceType.Meridian:
                    return Product(new MeridianIdentification(), new MeridianCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.Talent2:
                    return Product(new Talent2Identification(), new Talent2CodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.Clubline:
                    return Product(new ClublineIdentification(), new ClublineCodeValidator(), new EmptyPayrollCodeGenerator());
                case PayrollInterfaceType.InfoTel:
                    return Product(new InfoTelIdentification(), new InfoTelCodeValidator(), new InfoTelCodeGenerator());
                default:
                    throw new InvalidOperationException(NoPayrollProduct);
            }
        }

        private static Tuple<IPayrollIdentification, IPayrollCodeValidator, IPayrollCodeGenerater> Product(IPayrollIdentification identification, IPayrollCodeValidator validator, IPayrollCodeGenerater codeGenerator)
        {
            return Tuple.Create(identification, validator, codeGenerator);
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
