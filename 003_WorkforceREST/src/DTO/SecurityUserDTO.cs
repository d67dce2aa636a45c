/*
 * A user account record that nests its SecurityGroupDTO and holds active and AreaSecurity flags
 * plus an email address.
 */
using System;

namespace Workforce.REST.DTO
{
    public class SecurityUserDTO
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public SecurityGroupDTO Group { get; set; }
        public bool IsActive { get; set; }
        public bool AreaSecurity { get; set; }
        public string Email { get; set; }
    }
}
