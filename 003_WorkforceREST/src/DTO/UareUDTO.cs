/*
 * Settings tied to a kiosk by Guid: integer Far, Threshold, MinutiaCount and ImageDpi values, plus
 * the record's own Guid.
 */
using System;

namespace Workforce.REST.DTO
{
    public class UareUDTO
    {
        public Guid Id { get; set; }
        public int Far { get; set; }
        public int Threshold { get; set; }
        public int MinutiaCount { get; set; }
        public Guid KioskId { get; set; }
        public int ImageDpi { get; set; }
    }
}
