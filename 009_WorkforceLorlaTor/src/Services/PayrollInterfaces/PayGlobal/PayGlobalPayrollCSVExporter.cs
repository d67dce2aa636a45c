using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.PayGlobal
{
    /// <summary>
    /// Writes the shifts as a PayGlobal timesheet CSV: a header line, then per shift the employee code,
    /// date (dd/MM/yyyy), start and finish (HH:mm), hours (two decimals), department and location
    /// codes. Disposing the writer closes the output stream.
    /// </summary>
    public class PayGlobalPayrollCSVExporter
    {
        private const string Header = "Employee,Date,Start,Finish,Hours,Department,Location";

        public void Export(Stream output, IEnumerable<PayrollExportRecord> records)
        {
            using (var writer = new StreamWriter(output))
            {
                writer.WriteLine(Header);

                foreach (PayrollExportRecord record in records)
                {
                    writer.WriteLine(string.Join(",", new string[]
                                                          {
                                                              record.EmployeeCode,
                                                              record.RosterDetailDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
                                                              record.ApplicableFrom.ToString("HH:mm", CultureInfo.InvariantCulture),
                                                              record.ApplicableTo.ToString("HH:mm", CultureInfo.InvariantCulture),
                                                              record.Quantity.ToString("0.00", CultureInfo.InvariantCulture),
                                                              record.DepartmentCode,
                                                              record.SiteCode
                                                          }));
                }
            }
        }
    }
}
