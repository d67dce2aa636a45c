/*
 * Turns an Employee into a PointOfSaleUser through a single Synchronise call.
 */
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IUserSynchronisationInterface
    {
        PointOfSaleUser Synchronise(Employee employee);
    }
}
