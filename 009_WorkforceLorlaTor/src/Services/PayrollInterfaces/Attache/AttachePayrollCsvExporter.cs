namespace Workforce.LorlaTor.Services.PayrollInterfaces.Attache
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;

    public static class AttachePayrollCsvExporter
    {
        #region Fields

        private const int FieldCount = 22;
        private const string RecordType = "T5";
        private const string Comma = ",";
        private const int Fortnight = 14;
        private const int Month = 28;
        private const string DateFormat = "dd/MM/yyyy";

        #endregion Fields

        #region Methods

        public static void Export(Stream outStream, IEnumerable<PayrollExportRecord> activity,
            ref Collection<PayrollMessage> messages)
        {
            outStream.Position = 0;
            using (var writer = new StreamWriter(outStream))
            {
                foreach (var record in activity)
                {
                    if (string.IsNullOrEmpty(record.EmployeeCode))
                    {
                        messages.Add(new PayrollMessage("Failed to export due to missing Employee Code",
                                                        record.EmployeeName));
                        continue;
                    }

                    if (string.IsNullOrEmpty(record.DepartmentCode))
                    {
                        messages.Add(new PayrollMessage("Failed to export due to missing Department Code",
                                                        record.EmployeeName));
                        continue;
                    }

                    writer.WriteLine(WriteDetail(record));
                }

                writer.Flush();
            }
        }

        private static string WriteDetail(PayrollExportRecord record)
        {
            var fields = new List<string>(FieldCount + 1);
            fields.Add(RecordType);
            fields.Add(record.SiteCode);
            fields.Add(record.EmployeeCode);
            fields.Add(string.Empty);
            fields.Add(LineType(record));
            fields.Add(record.ItemCode);
            fields.Add(record.Quantity.ToString("0.####", CultureInfo.InvariantCulture));
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(record.PeriodEnding.ToString(DateFormat, CultureInfo.InvariantCulture));
            fields.Add(record.DepartmentCode);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            fields.Add(string.Empty);
            return string.Join(Comma, fields);
        }

        private static string LineType(PayrollExportRecord record)
        {
            if (record.IsAllowance)
                return "A";
            if (record.IsDeduction)
                return "D";
            if (record.IsSuperGuarantee)
                return "E";
            return "N";
        }

        #endregion Methods
    }
}
