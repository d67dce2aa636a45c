/*
 * Generic coded entry with id, description, and static and no-longer-used flags.
 */
using System;

namespace Workforce.REST.DTO
{
    public class CodeDTO
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public bool IsStatic { get; set; }
        public bool IsNoLongerUsed { get; set; }        
    }
}
