/*
 * Shapes a break-time setup as exchanged with the REST service: a described setup holding a list
 * of numbered break rules.
 */
using System;
using System.Collections.Generic;

namespace Workforce.REST.DTO
{
    public class BreakTimeSetupDetailDTO
    {
        public Guid Id { get; set; }
        public int BreakNumber { get; set; }
        public bool IsEnabled { get; set; }
        public int MinutesWorked { get; set; }
        public bool IsFromStartOfDay { get; set; } 
        public int Entitlement { get; set; }
        public bool IsPaid { get; set; }
        public int DefaultMintuesAfterRestart { get; set; }
    }

    public class BreakTimeSetupDTO
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Details is a List filled from the JSON reply; BreakTimeSetupRESTManager maps the whole
        /// setup, details included, in one AutoMapper call.
        /// </summary>
        public List<BreakTimeSetupDetailDTO> Details { get; set; }
    }
}
