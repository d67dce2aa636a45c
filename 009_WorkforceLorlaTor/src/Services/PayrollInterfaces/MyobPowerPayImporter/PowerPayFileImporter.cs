/*
 * Reads a MYOB PowerPay pay file: tab-separated lines of employee code, pay date (dd/MM/yyyy),
 * location code, department code, job number, item code, unit, quantity and amount, after a header
 * line. Empty lines are skipped; any other line that cannot be read stops the import with a
 * PowerPayRecordException naming its line number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.MyobPowerPayImporter
{
    public class PowerPayFileImporter
    {
        private const int FieldCount = 9;
        private const string DateFormat = "dd/MM/yyyy";

        public IEnumerable<PowerPayImportRecord> Import(string filename)
        {
            var records = new List<PowerPayImportRecord>();

            string[] lines = File.ReadAllLines(filename);
            for (int index = 1; index < lines.Length; index++)
            {
                if (string.IsNullOrWhiteSpace(lines[index]))
                    continue;

                records.Add(ReadRecord(lines[index], index + 1));
            }

            return records;
        }

        private static PowerPayImportRecord ReadRecord(string line, int lineNumber)
        {
            string[] fields = line.Split('\t');
            if (fields.Length != FieldCount)
                throw new PowerPayRecordException(string.Format(CultureInfo.InvariantCulture, "Line {0} has {1} fields, {2} expected", lineNumber, fields.Length, FieldCount));

            var record = new PowerPayImportRecord();
            record.EmployeeCode = fields[0].Trim();
            record.LocationCode = fields[2].Trim();
            record.DepartmentCode = fields[3].Trim();
            record.JobNumber = fields[4].Trim();
            record.ItemCode = fields[5].Trim();
            record.Unit = fields[6].Trim();

            DateTime payDate;
            if (!DateTime.TryParseExact(fields[1].Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out payDate))
                throw new PowerPayRecordException(string.Format(CultureInfo.InvariantCulture, "Line {0} has an invalid pay date '{1}'", lineNumber, fields[1]));
            record.PayDate = payDate;

            decimal quantity;
            decimal amount;
            if (!decimal.TryParse(fields[7].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out quantity)
                || !decimal.TryParse(fields[8].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                throw new PowerPayRecordException(string.Format(CultureInfo.InvariantCulture, "Line {0} has an invalid quantity or amount", lineNumber));
            record.Quantity = quantity;
            record.Amount = amount;

            return record;
        }
    }
}
