/*
 * Writes payroll export records to a stream as headerless comma-separated lines, one per record,
 * each built by WriteDetail in a fixed six-column order.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Adp
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    public static class AdpPayrollCSVExporter
    {
        #region Functions

        private static string WriteDetail(PayrollExportRecord record)
        {
            // Columns are item code, employee code, quantity, an empty column, department code and
            // a literal "x". Quantity uses the invariant culture so 7.5 is written "7.5" on every
            // machine, never "7,5". No field is quoted or escaped.
            return string.Join(",", new string[]
                                        {
                                            record.ItemCode,
                                            record.EmployeeCode,
                                            record.Quantity.ToString(CultureInfo.InvariantCulture),
                                            string.Empty,
                                            record.DepartmentCode,
                                            "x"
                                        });
        }

        #endregion Functions

        #region Methods

        public static void Export(Stream outStream, IEnumerable<PayrollExportRecord> activity)
        {
            // Disposing the StreamWriter flushes the lines and also closes outStream, so the
            // caller cannot write to that stream after Export returns.
            using (var writer = new StreamWriter(outStream))
            {
                foreach (var record in activity)
                {
                    writer.WriteLine(WriteDetail(record));
                }
            }
        }

        #endregion Methods
    }
}
