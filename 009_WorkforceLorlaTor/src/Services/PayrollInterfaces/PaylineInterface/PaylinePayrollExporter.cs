using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    /// <summary>
    /// Writes a Payline timesheet as XML: the timesheet (client, period ending, pay frequency), its
    /// employees, their cost centers and in each the pay elements (hours) and sundries (amounts).
    /// The output stream is closed when done.
    /// </summary>
    public class PaylinePayrollExporter
    {
        private const string DateFormat = "yyyy-MM-dd";
        private const string NumberFormat = "0.00";

        public void Export(Stream output, Timesheet timesheet)
        {
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = true };

            using (XmlWriter writer = XmlWriter.Create(output, settings))
            {
                writer.WriteStartElement("Timesheet");
                writer.WriteAttributeString("ClientId", timesheet.ClientId);
                writer.WriteAttributeString("PeriodEnding", timesheet.PeriodEnding.ToString(DateFormat, CultureInfo.InvariantCulture));
                writer.WriteAttributeString("PayFrequency", PayFrequencyOf(timesheet.PayFrequencyCode).ToString());

                foreach (TimesheetEmployee employee in timesheet.Employees)
                {
                    writer.WriteStartElement("Employee");
                    writer.WriteAttributeString("EmployeeId", employee.EmployeeId);

                    foreach (CostCenter costCenter in employee.CostCenters)
                    {
                        writer.WriteStartElement("CostCenter");
                        writer.WriteAttributeString("CostAccountCode", costCenter.CostAccountCode);

                        foreach (PayElement payElement in costCenter.PayElements)
                        {
                            writer.WriteStartElement("PayElement");
                            writer.WriteAttributeString("PayElementCode", payElement.PayElementCode);
                            writer.WriteAttributeString("Hours", payElement.Hours.ToString(NumberFormat, CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                        }

                        foreach (Sundry sundry in costCenter.Sundries)
                        {
                            writer.WriteStartElement("Sundry");
                            writer.WriteAttributeString("SundryCode", sundry.SundryCode);
                            writer.WriteAttributeString("SundryType", sundry.SundryType.ToString());
                            writer.WriteAttributeString("Amount", sundry.Amount.ToString(NumberFormat, CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        private static PayFrequency PayFrequencyOf(PayrollCycle payCycle)
        {
            switch (payCycle)
            {
                case PayrollCycle.Fortnightly:
                    return PayFrequency.Fortnightly;
                case PayrollCycle.Monthly:
                    return PayFrequency.Monthly;
                default:
                    return PayFrequency.Weekly;
            }
        }
    }
}
