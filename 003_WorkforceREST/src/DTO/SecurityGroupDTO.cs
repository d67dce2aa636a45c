/*
 * Identifies a security group by Guid, with a description and an access key string.
 */
using System;

namespace Workforce.REST.DTO
{
    public class SecurityGroupDTO
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public string AccessKey { get; set; }
    }
}
