/*
 * Writes WageEasy time cards as comma-separated lines: for each card a T line (card number,
 * employee, total hours) followed by its S (shift time), L (leave), A (allowance), P (public
 * holiday), R (rostered day off) and H (award hours) lines. Dates are dd/MM/yyyy, times HH:mm,
 * numbers with two decimals. Disposing the writer closes the output stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Workforce.LorlaTor.Core.AttendanceRecord;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class WageEasyPayrollExporter
    {
        private const string DateFormat = "dd/MM/yyyy";
        private const string TimeFormat = "HH:mm";
        private const string NumberFormat = "0.00";

        public void ExportPayroll(Stream output, IEnumerable<TimeCard> timeCards)
        {
            using (var writer = new StreamWriter(output))
            {
                foreach (TimeCard timeCard in timeCards)
                {
                    writer.WriteLine(Line("T", timeCard.TimeCardNumber, timeCard.EmployeeName, Number(timeCard.TotalHours)));

                    foreach (Shift shift in timeCard.Shifts)
                    {
                        foreach (ShiftHour hour in shift.Hours)
                        {
                            writer.WriteLine(Line("S", Date(hour.StartTime), hour.StartTime.ToString(TimeFormat, CultureInfo.InvariantCulture),
                                hour.EndTime.ToString(TimeFormat, CultureInfo.InvariantCulture), hour.Department,
                                hour.IsPayRateCodeExported ? hour.PayRateCode : string.Empty));
                        }
                    }

                    foreach (Leave leave in timeCard.Leaves)
                        writer.WriteLine(Line("L", Date(leave.FromDate), Date(leave.ToDate), Number(leave.Hours), leave.LeaveType));

                    foreach (Allowance allowance in timeCard.Allowances)
                        writer.WriteLine(Line("A", allowance.AllowanceNumber, allowance.IsUnit ? "U" : "D", Number(allowance.Value)));

                    foreach (DateTime date in timeCard.PublicHolidays)
                        writer.WriteLine(Line("P", Date(date)));

                    foreach (DateTime date in timeCard.RosterDaysOff)
                        writer.WriteLine(Line("R", Date(date)));

                    foreach (AwardHours hours in timeCard.AwardHours)
                        writer.WriteLine(Line("H", Date(hours.Date), Number(hours.Hours)));
                }
            }
        }

        private static string Line(params string[] fields)
        {
            return string.Join(",", fields);
        }

        private static string Date(DateTime date)
        {
            return date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        private static string Number(decimal value)
        {
            return value.ToString(NumberFormat, CultureInfo.InvariantCulture);
        }
    }
}
