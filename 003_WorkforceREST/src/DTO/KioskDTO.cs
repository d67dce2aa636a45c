/*
 * Kiosk configuration from the service: display, printing and timeout settings, plus its device
 * type, site, served areas and fingerprint reader, each nested as its own DTO.
 */
using System;
using System.Collections.Generic;

namespace Workforce.REST.DTO
{
    public class KioskDTO
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool DisplaySummaryScreen { get; set; }
        public string AdminPIN { get; set; }
        public bool AdjustActivities { get; set; }
        public bool AutoViewUnreadMessages { get; set; }
        public DeviceTypeDTO DeviceType { get; set; }
        public AreaDTO Site { get; set; }
        public int TimeOut { get; set; }
        public int PaperSize { get; set; }
        /// <summary>
        /// KioskAreas reuses AreaDTO, the same type as Site, held as a List.
        /// </summary>
        public List<AreaDTO> KioskAreas { get; set; }
        public bool EnableAvailabilityFunctions { get; set; }
        public bool AllowMinimise { get; set; }
        public bool PrintSchedules { get; set; }
        public bool PrintActuals { get; set; }
        public bool PromptBreakTypes { get; set; }
        public UareUDTO FingerprintReader { get; set; }
    }
}
