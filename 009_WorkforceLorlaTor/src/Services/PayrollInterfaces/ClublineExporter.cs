/*
 * Writes time clock entries as comma-separated lines for an outside payroll product. Callers fill
 * export records. The exporter sorts them by entry time, skips incomplete ones with a message, and
 * writes one line per record. The type converter turns each record type into its In, Out or Break
 * text. Messages gathered during export stay readable afterwards through Messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{

    /// <summary>
    /// The defaults mark type and entry time as unset (None and DateTime.MinValue), and the
    /// exporter rejects both. Node number, finger and department have fixed defaults that are
    /// written unchanged unless the caller sets them.
    /// </summary>
    public class ClublineExportRecord
    {
        public ClublineExportRecord()
        {
            EntryTime = DateTime.MinValue;
            TransactionSerialNumber = 0;
            NodeNumber = 105;
            RecordType = ClublineExportRecordType.None;
            UserPin = string.Empty;
            UserFinger = 1;
            DepartmentNumber = 0;
        }

        public DateTime EntryTime { get; set; }
        public int TransactionSerialNumber { get; set; }
        public int NodeNumber { get; set; }
        public ClublineExportRecordType RecordType { get; set; }
        public string UserPin { get; set; }
        public int UserFinger { get; set; }
        public int DepartmentNumber { get; set; }
    }

    /// <summary>
    /// Messages accumulate across calls and the list is never cleared, so one reused instance
    /// reports skipped records from every export.
    /// </summary>
    public class ClublineExporter
    {
        private const string DateFormat = "dd/MM/yyyy";
        private const string TimeFormat = "HH:mm";

        private List<PayrollMessage> mMessages = new List<PayrollMessage>();
        

        private ClublineExportRecordTypeStringConverter mConverter;
        private Guid mGroupId;
        private IEmployeeManager mEmployeeManager;

        public ClublineExporter(Guid groupId, IEmployeeManager employeeManager)
        {
            if (employeeManager == null)
                throw new ArgumentNullException("employeeManager");
            mEmployeeManager = employeeManager;

            mGroupId = groupId;
            mConverter = new ClublineExportRecordTypeStringConverter();
        }

        public IEnumerable<PayrollMessage> Messages
        {
            get { return mMessages; }
        }

        /// <summary>
        /// Lines are written in EntryTime order. A record with an empty UserPin is dropped
        /// silently, and one with type None or no entry time is dropped and reported through
        /// AddMessage. The return value is always true, so skipped records show only in Messages.
        /// </summary>
        public bool ExportToPayroll(Stream output, IEnumerable<ClublineExportRecord> records)
        {
            bool success = true;
            // Disposing the StreamWriter flushes and closes the caller's output stream, so that
            // stream cannot be written to after this returns.
            using (StreamWriter writer = new StreamWriter(output))
            {
                foreach (var item in records.OrderBy(o => o.EntryTime))
                {
                    if (item.UserPin.Length > 0)
                    {
                        if (item.RecordType == ClublineExportRecordType.None)
                        {
                            AddMessage("Record Type not set", item.UserPin);
                            continue;
                        }

                        if (item.EntryTime == DateTime.MinValue)
                        {
                            AddMessage("Entry Time not set", item.UserPin);
                            continue;
                        }

                        // Field order: dd/MM/yyyy date, HH:mm time, serial number, node number,
                        // type followed by " Entry", PIN, finger and department. For example, an
                        // In record at 07:30 with serial 12, PIN 4821 and the other defaults ends
                        // in ",07:30,12,105,In Entry,4821,1,0".
                        var parts = new List<string>();
                        // In a custom format the "/" is replaced by the current culture's date
                        // separator. The invariant culture is passed here, so the text does not
                        // depend on the thread culture.
                        parts.Add(item.EntryTime.ToString(DateFormat, CultureInfo.InvariantCulture));
                        parts.Add(item.EntryTime.ToString(TimeFormat, CultureInfo.InvariantCulture));
                        parts.Add(item.TransactionSerialNumber.ToString());
                        parts.Add(item.NodeNumber.ToString());
                        // The invariant-culture conversion yields In, Out or Break here, because
                        // None was rejected above.
                        parts.Add(string.Format("{0} Entry", mConverter.ConvertToInvariantString(item.RecordType)));
                        parts.Add(item.UserPin);
                        parts.Add(item.UserFinger.ToString());
                        parts.Add(item.DepartmentNumber.ToString());

                        writer.WriteLine(string.Join(",", parts));
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Looks the employee up by PIN within the group. When no employee is found, the message is
        /// dropped and the skipped record leaves no trace.
        /// </summary>
        private void AddMessage(string message, string userPin)
        {
            Employee e = mEmployeeManager.Retrieve(userPin, mGroupId);

            if (e != null)
            {
                PayrollMessage newMessage = new PayrollMessage();
                newMessage.Employee = e.ToString();
                newMessage.Message = message;

                mMessages.Add(newMessage);
            }
        }
    }


    public class ClublineExportRecordTypeStringConverter : EnumConverter
    {
        public ClublineExportRecordTypeStringConverter()
            : base(typeof(ClublineExportRecordType))
        {
        }

        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// null maps to None. A string is upper-cased with the supplied culture before matching, so
        /// "in", "In" and "IN" all give In, and any other string gives None.
        /// </summary>
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            if (value == null) return ClublineExportRecordType.None;

            if (value.GetType() == typeof(string))
            {
                string convertValue = value.ToString().ToUpper(culture);
                if (convertValue == "IN")
                    return ClublineExportRecordType.In;
                if (convertValue == "OUT")
                    return ClublineExportRecordType.Out;
                if (convertValue == "BREAK")
                    return ClublineExportRecordType.Break;

                return ClublineExportRecordType.None;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value == null) return string.Empty;
                // Only values of this enum type are mapped, with None and undefined values giving
                // an empty string. Other values and non-string targets fall through to
                // EnumConverter.
                if (value.GetType() == typeof(ClublineExportRecordType))
                {
                    switch ((ClublineExportRecordType)value)
                    {
                        case ClublineExportRecordType.In:
                            return "In";

                        case ClublineExportRecordType.Out:
                            return "Out";
                        case ClublineExportRecordType.Break:
                            return "Break";

                        case ClublineExportRecordType.None:
                        default:
                            return string.Empty;
                    }
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
