/*
 * A time and attendance kiosk or time clock of a site: its device, readers, printing and screen
 * settings, the areas employees can clock into there and its grace period. A new kiosk starts
 * with empty parts, so callers can set their values directly.
 */
using System;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Core
{
    public class Kiosk
    {
        public Kiosk()
        {
            Name = string.Empty;
            Description = string.Empty;
            AdminPin = string.Empty;
            DeviceType = new DeviceType();
            Site = new Area();
            KioskAreas = new Collection<Area>();
            GracePeriod = new GracePeriod();
            ProxyReader = new Proxy();
            FingerprintReader = new UareU();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DeviceType DeviceType { get; set; }
        public Area Site { get; set; }

        /// <summary>
        /// The areas employees can clock into at this kiosk.
        /// </summary>
        public Collection<Area> KioskAreas { get; set; }

        public GracePeriod GracePeriod { get; set; }
        public Proxy ProxyReader { get; set; }
        public UareU FingerprintReader { get; set; }

        /// <summary>
        /// Seconds before the screen saver starts.
        /// </summary>
        public int Timeout { get; set; }
        public string AdminPin { get; set; }
        public bool DisplaySummaryScreen { get; set; }
        public bool AdjustActivities { get; set; }
        public bool AutoViewUnreadMessages { get; set; }
        public bool EnableAvailabilityFunctions { get; set; }
        public bool AllowMinimise { get; set; }
        public bool PromptBreakTypes { get; set; }

        public int PaperSize { get; set; }
        public bool IsGenericTextPrinter { get; set; }
        public bool PrintSchedules { get; set; }
        public bool PrintActuals { get; set; }

        /// <summary>
        /// When the device's records were last read.
        /// </summary>
        public DateTime LastPoll { get; set; }

        /// <summary>
        /// The name the kiosk's own settings are stored under, the same as its KioskConfiguration's.
        /// </summary>
        public string ConfigurationName
        {
            get { return new KioskConfiguration(Id).ConfigName; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
