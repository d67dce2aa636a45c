using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A pay entitlement code of the payroll product.
    /// </summary>
    public class PayEntitlement
    {
        public PayEntitlement()
        {
            EntitlementCode = string.Empty;
        }

        public Guid Id { get; set; }

        public string EntitlementCode { get; set; }

        public override string ToString()
        {
            return EntitlementCode;
        }
    }
}
