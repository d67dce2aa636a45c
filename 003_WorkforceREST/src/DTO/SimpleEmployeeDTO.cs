/*
 * A minimal employee reference: a Guid identifier plus first and last name.
 */
using System;

namespace Workforce.REST.DTO
{
    public class SimpleEmployeeDTO
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
