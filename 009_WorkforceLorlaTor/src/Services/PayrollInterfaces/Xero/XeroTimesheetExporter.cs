/*
 * Builds a Xero Timesheets XML document from payroll export records and returns it as a UTF-8
 * stream. WriteXml drops records that have no employee code or no matching item code, swaps each
 * kept record's code for that item's GUID, and groups the records by employee. Each employee
 * becomes a Timesheet carrying the period dates and DRAFT status. Its records are grouped again by
 * GUID into TimesheetLines, and each line holds one NumberOfUnit total per calendar day of the
 * period. Elements are built through the inherited CreateElement, WriteWideString and AppendChild
 * helpers; Clear is called first and the root is appended last.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Xero
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using Workforce.LorlaTor.Core;

    /// <summary>
    /// Xero timesheet XML exporter.
    /// </summary>
    public class XeroTimesheetExporter : BaseXmlWriter
    {
        /// <summary>
        /// Round-trip format. Only midnight values are written, so output looks like
        /// yyyy-MM-ddT00:00:00.0000000, followed by Z for UTC kinds, an offset for local kinds, and
        /// nothing for unspecified kinds.
        /// </summary>
        private const string DateTimeFormat = "o";

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="records">The records.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="itemCodes">The item codes.</param>
        /// <returns>The stream containing the XML data.</returns>
        public Stream WriteXml(IEnumerable<PayrollExportRecord> records, DateTime startDate, DateTime endDate, IEnumerable<ItemCode> itemCodes)
        {
            Clear();

            IXPathNavigable element = CreateElement("Timesheets");

            Dictionary<string, List<PayrollExportRecord>> grouping = new Dictionary<string, List<PayrollExportRecord>>();

            ItemCode itemCode = null;
            PayrollExportRecord newRecord = null;

            // we need to replace the canonical item code with the Xero's id.
            // but first thing to do is to group the records by employee
            foreach (PayrollExportRecord record in records.OrderBy(o => o.RosterDetailDate))
            {
                if (!string.IsNullOrEmpty(record.EmployeeCode))
                {
                    // emp id might be empty if invalid emp id is sent in.
                    // need to handle this case.

                    itemCode = itemCodes.FirstOrDefault(o => o.Code == record.ItemCode);
                    // A record whose code matches no entry in itemCodes is dropped without notice.
                    // When several item codes share a Code, the first in the sequence is used.
                    if (itemCode != null)
                    {
                        // let's create a "cloned" record with replace item code.
                        newRecord = (PayrollExportRecord)record.Clone();
                        // "D" gives the 36-character hyphenated lowercase GUID form, and this is
                        // the value later written as EarningsRateID.
                        newRecord.ItemCode = itemCode.Id.ToString("D");

                        // Dictionary keys compare ordinally and case-sensitively, so employee
                        // codes that differ only in case become separate timesheets.
                        if (!grouping.ContainsKey(newRecord.EmployeeCode)) grouping[newRecord.EmployeeCode] = new List<PayrollExportRecord>();

                        grouping[newRecord.EmployeeCode].Add(newRecord);
                    }
                }
            }

            foreach (string employeeCode in grouping.Keys)
            {
                AppendChild(element, TimesheetNode(employeeCode, grouping[employeeCode], startDate, endDate));
            }

            // Done after every Timesheet has been built; the navigator below writes whatever
            // Document holds at this point.
            AppendChild(element); // add to parent doc

            // The MemoryStream is returned open and the writer is never closed, so the caller owns
            // the stream. Flush pushes the writer's buffer into it, and Position 0 lets reading
            // start at the beginning of the XML.
            Stream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
            Document.CreateNavigator().WriteSubtree(writer);
            writer.Flush();
            stream.Position = 0;

            return stream;
        }

        private IXPathNavigable TimesheetNode(string employeeCode, IEnumerable<PayrollExportRecord> records, DateTime startDate, DateTime endDate)
        {
            IXPathNavigable result = CreateElement("Timesheet");

            WriteWideString(result, "EmployeeID", employeeCode);
            WriteWideString(result, "StartDate", startDate.Date.ToString(DateTimeFormat));
            WriteWideString(result, "EndDate", endDate.Date.ToString(DateTimeFormat));
            WriteWideString(result, "Status", "DRAFT");

            AppendChild(result, TimesheetLinesNode(records, startDate, endDate));

            return result;
        }

        private IXPathNavigable TimesheetLinesNode(IEnumerable<PayrollExportRecord> records, DateTime startDate, DateTime endDate)
        {
            IXPathNavigable result = CreateElement("TimesheetLines");

            Dictionary<string, List<PayrollExportRecord>> grouping = new Dictionary<string, List<PayrollExportRecord>>();

            // group by ItemCode
            foreach (PayrollExportRecord record in records.OrderBy(o => o.ItemCode).ThenBy(o => o.RosterDetailDate))
            {
                if (!grouping.ContainsKey(record.ItemCode)) grouping[record.ItemCode] = new List<PayrollExportRecord>();

                grouping[record.ItemCode].Add(record);
            }

            foreach (string itemCode in grouping.Keys)
            {
                AppendChild(result, TimesheetLineNode(itemCode, grouping[itemCode], startDate, endDate));
            }

            return result;
        }

        private IXPathNavigable TimesheetLineNode(string payrollCode, IEnumerable<PayrollExportRecord> records, DateTime startDate, DateTime endDate)
        {
            IXPathNavigable result = CreateElement("TimesheetLine");

            // payrollCode is the item GUID substituted in WriteXml, not the canonical item code.
            WriteWideString(result, "EarningsRateID", payrollCode);

            AppendChild(result, NumberOfUnitsNode(records, startDate, endDate));

            return result;
        }

        /// <summary>
        /// Writes one NumberOfUnit per day from startDate to endDate inclusive, so a seven-day
        /// period always yields seven entries. Records dated outside the range are grouped but
        /// never written, and an end date before the start leaves the element empty.
        /// </summary>
        private IXPathNavigable NumberOfUnitsNode(IEnumerable<PayrollExportRecord> records, DateTime startDate, DateTime endDate)
        {
            IXPathNavigable result = CreateElement("NumberOfUnits");

            Dictionary<DateTime, List<PayrollExportRecord>> grouping = new Dictionary<DateTime, List<PayrollExportRecord>>();

            // group by date
            foreach (PayrollExportRecord record in records)
            {
                // Keying on .Date ignores the time of day, so two shifts on the same day land in
                // one bucket.
                if (!grouping.ContainsKey(record.RosterDetailDate.Date)) grouping[record.RosterDetailDate.Date] = new List<PayrollExportRecord>();

                grouping[record.RosterDetailDate.Date].Add(record);
            }

            // sum cost centre hours per date
			for (DateTime date = startDate.Date; date <= endDate.Date; date = date.AddDays(1))
            {
                // Same-day quantities are summed, e.g. 3.5 and 4.0 give 7.5. Days with no records
                // still get an explicit 0.0, which keeps each entry's position matched to its day.
                if (grouping.ContainsKey(date.Date))
                    WriteWideString(result, "NumberOfUnit", grouping[date.Date].Sum(o=>o.Quantity));
                else
                    WriteWideString(result, "NumberOfUnit", 0.0m);
            }

            return result;
        }
    }
}
