/*
 * A plain holder pairing a suitability code with its text, both writable after construction.
 */
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
    public class Suitability
    {
        public Suitability()
        {
            this.Code = EmployeeSuitability.Available;
            // Empty rather than null, though the public setter can still assign null.
            this.Description = string.Empty;
        }

        public EmployeeSuitability Code { get; set; }
        public string Description { get; set; }
    }
}
