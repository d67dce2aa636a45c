/*
 * Holds a snapshot of a clock's settings, counters and network addresses. The constructor puts
 * every field into an unset state (MinValue, empty strings, zero, None). ToString checks those
 * same values to decide which lines to leave out, so the two must stay in step.
 * CommandBuilder.SetDeviceInfoCommand reads only CurrentTime and DayOfWeek from this class.
 */
using System;
using System.Text;

namespace Workforce.Alvoto.FaceID
{
    public class DeviceInfo 
    {
        /// <summary>
        /// This is written only through MemoryAlarmLevel, whose setter enforces the range. It
        /// starts at 0, a value that setter itself would reject.
        /// </summary>
        private int m_memoryAlarm;

        private DateTime m_currentTime;
        private string m_editionInfo;
        private DayOfWeek m_dayOfWeek;
        private string m_language;
        private DeviceVolume m_volume;
        private int m_numberOfEmployees;
        private int m_largestEmployeeId;
        private int m_currentRecordCount;
        private int m_maxRecordCapacity;
        private string m_ipAddress;
        private string m_gateway;
        private string m_subnet;
        private string m_macAddress;
        private AccessControllerType m_doorType;
        
        public DeviceInfo()
        {
            m_memoryAlarm = 0;

            CurrentTime = DateTime.MinValue;
            Edition = String.Empty;
            // DayOfWeek is copied from CurrentTime only here, so later changes to CurrentTime do
            // not update it and callers must set both. SetDeviceInfoCommand sends it as
            // (int)DayOfWeek + 1, so Sunday (0) is sent as 1.
            DayOfWeek = CurrentTime.DayOfWeek;
            Language = "enu";
            Volume = DeviceVolume.None;

            EmployeeCount = 0;
            MaximumEmployeeId = 0;
            AuditRecordCount = 0;
            MaximumAuditRecordNumber = 0;

            // Network fields are kept as plain strings rather than parsed addresses, and ToString
            // treats an empty string as not known.
            IPAddress = String.Empty;
            DefaultGateway = String.Empty;
            SubnetMask = String.Empty;
            MacAddress = String.Empty;

            DoorType = AccessControllerType.None;
        }

        public DateTime CurrentTime
        {
            get{return m_currentTime;}
            set{m_currentTime = value;}
        }

        public String Edition
        {
            get{return m_editionInfo;}
            set{m_editionInfo = value;}
        }

        public DayOfWeek DayOfWeek
        {
            get{return m_dayOfWeek;}
            set{m_dayOfWeek = value;}
        }

        public String Language
        {
            get{return m_language;}
            set{m_language = value;}
        }

        public DeviceVolume Volume
        {
            get{return m_volume;}
            set{m_volume = value;}
        }

        public int EmployeeCount
        {
            get{return m_numberOfEmployees;}
            set{m_numberOfEmployees = value;}
        }

        public int MaximumEmployeeId
        {
            get{return m_largestEmployeeId;}
            set{m_largestEmployeeId = value;}
        }

        public int AuditRecordCount
        {
            get{return m_currentRecordCount;}
            set{m_currentRecordCount = value;}
        }

        public int MaximumAuditRecordNumber
        {
            get{return m_maxRecordCapacity;}
            set{m_maxRecordCapacity = value;}
        }

        public int MemoryAlarmLevel
        {
            get{return m_memoryAlarm;}
            // Values outside 1 to 99 are ignored without error and the previous level is kept. For
            // example, setting 0 or 100 leaves it unchanged.
            set{ if (value > 0 && value < 100) m_memoryAlarm = value; }
        }

        public String IPAddress
        {
            get{return m_ipAddress;}
            set{m_ipAddress = value;}
        }

        public String DefaultGateway
        {
            get{return m_gateway;}
            set{m_gateway = value;}
        }

        public String SubnetMask
        {
            get{return m_subnet;}
            set{m_subnet = value;}
        }

        public String MacAddress
        {
            get{return m_macAddress;}
            set{m_macAddress = value;}
        }

        public AccessControllerType DoorType
        {
            get{return m_doorType;}
            set{m_doorType = value;}
        }

        /// <summary>
        /// Builds a report with one field per line and a tab after each label. Time, edition,
        /// volume, network fields and door type are left out while they hold their constructor
        /// defaults. Day of week, language and the four counters are always printed, even when
        /// zero.
        /// </summary>
        public override String ToString()
        {
            StringBuilder  infoString = new StringBuilder();

            // write the header first
            infoString.AppendLine("Device Info:");

            // print out the details now
            if (CurrentTime > DateTime.MinValue)
                infoString.AppendLine("Time:\t" + CurrentTime.ToString(FaceIDDevice.DateTimeFormat));

            if (!String.IsNullOrEmpty(Edition))
                infoString.AppendLine("Version:\t" + Edition);

            infoString.AppendLine("Day of Week:\t" + DayOfWeek);

            if (Volume != DeviceVolume.None)
            {
                // Volume is printed through DeviceVolumeStringConverter, so Middle shows as "mid"
                // rather than as the enum name.
                DeviceVolumeStringConverter volume = new DeviceVolumeStringConverter();
                infoString.AppendLine("Volume:\t" + volume.ConvertTo(Volume, typeof(String)));
            }

            infoString.AppendLine("Language:\t" + Language);
            infoString.AppendLine("Employee Count:\t" + EmployeeCount);
            infoString.AppendLine("Employee Max:\t" + MaximumEmployeeId);
            infoString.AppendLine("Record Count:\t" + AuditRecordCount);
            infoString.AppendLine("Record Max:\t" + MaximumAuditRecordNumber);

            if (!String.IsNullOrEmpty(IPAddress))
                infoString.AppendLine("IP Address:\t" + IPAddress);

            if (!String.IsNullOrEmpty(DefaultGateway))
                infoString.AppendLine("Gateway:\t" + DefaultGateway);

            if (!String.IsNullOrEmpty(SubnetMask))
                infoString.AppendLine("Netmask:\t" + SubnetMask);

            if (!String.IsNullOrEmpty(MacAddress))
                infoString.AppendLine("MAC Address:\t" + MacAddress);

            if (DoorType != AccessControllerType.None)
            {
                AccessControllerTypeStringConverter door = new AccessControllerTypeStringConverter();
                infoString.AppendLine("Door Type:\t" + door.ConvertTo(DoorType, typeof(String)));
            }
            return infoString.ToString();
        }
    }
}
