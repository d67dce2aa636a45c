/*
 * Holds the ID and name of an employee linked to the payroll service, with a reset and a display
 * form.
 */
using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Xero
{
    /// <summary>
    /// A simple container for linked employees (and any meta they have to be carting around!)
    /// </summary>
    public class XeroLinkedEmployeeContainer
    {
        public XeroLinkedEmployeeContainer()
        {
            // A new instance starts with Guid.Empty and empty names, not null.
            this.Clear();
        }
        /// <summary>
        /// Clears the container.
        /// </summary>
        public void Clear()
        {
            this.Id = Guid.Empty;
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
        }

        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public override string ToString()
        {
            // Gives "LastName, FirstName", e.g. "Smith, Ann", while a cleared instance gives ", ".
            return string.Format("{0}, {1}".Trim(), this.LastName, this.FirstName);
        }
    }
}
