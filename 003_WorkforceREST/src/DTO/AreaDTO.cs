/*
 * Area record from the REST service with its parent, group and site ids.
 */
using System;

namespace Workforce.REST.DTO
{
    public class AreaDTO
    {
        public Guid Id { get; set; }
        public Guid ParentId { get; set; }
        public string Description { get; set; }
        public Guid GroupId { get; set; }
        public Guid SiteId { get; set; }
    }
}
