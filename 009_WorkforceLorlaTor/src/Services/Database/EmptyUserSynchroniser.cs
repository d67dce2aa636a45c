/*
 * Satisfies the user synchronisation interface without doing any work: every employee passed in
 * yields a new, empty point-of-sale user.
 */
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    public class EmptyUserSynchroniser : IUserSynchronisationInterface
    {
        public PointOfSaleUser Synchronise(Employee employee)
        {
            return new PointOfSaleUser();
        }
    }
}
