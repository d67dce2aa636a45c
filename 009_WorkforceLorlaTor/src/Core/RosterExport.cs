/*
 * Records the export state of a roster for a week, group, site and employee, using a status enum
 * whose type converter supplies display text. A new record starts as NotSent with empty ids and an
 * empty message. The converter turns each status into a short label and shows NotConfigured as
 * N/A.
 */
using System;
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    public class RosterExportStatusTypeConverter : TypeConverter
    {
        /// <summary>
        /// Only conversions to string are handled here; any other destination type goes to the base
        /// TypeConverter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                // The value is cast straight to RosterExportStatus, so it must be a boxed status
                // value.
                switch ((RosterExportStatus)value)
                {
                    case RosterExportStatus.Error :
                        return "Error" ;
                    case RosterExportStatus.NotConfigured :
                        return "N/A" ;
                    case RosterExportStatus.NotSent :
                        return "Not Sent" ;
                    case RosterExportStatus.Sent :
                        return "Sent" ;
                    case RosterExportStatus.Modified :
                        return "Modified" ;
                    // None, and any numeric value outside the named statuses, both display as
                    // None.
                    default :
                        return "None" ;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }        
    }

    public class RosterExport
    {
        /// <summary>
        /// Status starts as NotSent rather than None; the ids start as Guid.Empty and the date as
        /// DateTime.MinValue.
        /// </summary>
        public RosterExport()
        {
            WeekendingDate = DateTime.MinValue;
            GroupId = Guid.Empty;
            EmployeeId = Guid.Empty;
            ExportType = RosterExportType.None;
            Status = RosterExportStatus.NotSent;
            // StatusMessage starts empty, so readers get text rather than null.
            StatusMessage = string.Empty;
            SiteId = Guid.Empty;
        }

        private DateTime _weekendingDate;
        public DateTime WeekendingDate
        {
            get { return _weekendingDate; }
            set { _weekendingDate = value; }
        }

        private Guid _groupId;
        public Guid GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }

        private Guid _siteId;
        public Guid SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }

        private Guid _employeeId;
        public Guid EmployeeId
        {
            get { return _employeeId; }
            set { _employeeId = value; }
        }

        private RosterExportType _exportType;
        public RosterExportType ExportType
        {
            get { return _exportType; }
            set { _exportType = value; }
        }

        private RosterExportStatus _status;
        public RosterExportStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        private string _statusMessage;
        public string StatusMessage
        {
            get { return _statusMessage; }
            set { _statusMessage = value; }
        }        
    }
}
