using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data.Common;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Meridian
{
    public static class MeridianPayrollExporter
    {
        /*
         * File Structure
         * File ::= File Header File Line...
         * File Header := 7 Fields
         * File Line := Employee Header Detail Line...
         * Employee Header := 7 Fields
         * Detail Line := SickLeaveTransaction | AnnualLeaveTransaction | RDOTransaction | OtherLeaveTransaction | HourByRateTransaction | LongServiceLeaveTransaction | NonStandardAdditionsAndDeductions
         * Sick Leave Transaction := 9 Fields
         * Annual Leave Transaction := 10 Fields
         * RDO Transaction := 15 Fields
         * Other Leave Transaction := 10 Fields
         * Hour By Rate Transaction := 12 Fields
         * Long Service Leave Transaction := 10 Fields
         * NonStandardAdditionsAndDeductionsTransaction := 14 Fields
         */
        private const int FileHeaderFieldCount = 7;
        private const int EmployeeHeaderFieldCount = 7;
        private const int SickLeaveFieldCount = 9;
        private const int AnnualLeaveFieldCount = 10;
        private const int HoursByRateFieldCount = 12;
        private const int LongServiceLeaveFieldCount = 10;
        private const int RDOFieldCount = 15;
        private const int NonStandardAdditionsAndDeductionsFieldCount = 14;
        private const int OtherLeaveFieldCount = 10;

        private const int MinutesPerHour = 60;

        public const string DateFormat = "ddMMyyyy";
        private const string TimeFormat = "HHmmss";
        private static readonly string BlankField = string.Empty;

        private const string Separator = @"\";
        private const string Version = "MIFV02.00";
        private const string Source = "Northwind WFM Import"; // Field Length cannot exceed 30
        private const string HoursFormat = "M";

        private const string Yes = "Y";
        private const string No = "N";

        private const string SickLeave = "TS";
        private const string AnnualLeave = "TL";
        private const string HourByRate = "TH";
        private const string LongServiceLeave = "TV";
        private const string RDO = "TR";
        private const string NonStandardAdditionsAndDeductions = "TN";
        private const string OtherLeave = "TO";

        public static void Export(Stream outStream, DateTime weekEnding, IEnumerable<PayrollExportRecord> activity, ref Collection<PayrollMessage> messages)
        {
            // Ensure the stream position starts from the beginning.
            outStream.Position = 0;
            //create a string writer using the stream
            using (var writer = new StreamWriter(outStream))
            {
                // write the header information
                writer.WriteLine(WriteFileHeader(weekEnding));

                // Because we need to check whether a new group (Employee + Site) is in place 
                // and to write an employee header we need to track previously saved employee
                // and site information.
                string previousEmployeeCode = string.Empty;
                string previousSiteCode = string.Empty;

                // write the detail lines
                foreach (var @record in activity)
                {
                    /*
                     * Validate the record
                     * 1. Employee Code
                     * 2. Department Code
                     * */
                    if (string.IsNullOrEmpty(@record.EmployeeCode))
                    {
                        messages.Add(new PayrollMessage("Failed to export due to missing Employee Code", @record.EmployeeName));
                        continue;
                    }

                    if (string.IsNullOrEmpty(@record.DepartmentCode))
                    {
                        messages.Add(new PayrollMessage("Failed to export due to missing Department Code", @record.EmployeeName));
                        continue;
                    }

                    //write the lines into the stream
                    if (@record.EmployeeCode != previousEmployeeCode || @record.SiteCode != previousSiteCode)
                    {
                        writer.WriteLine(WriteEmployeeHeader(@record));
                        previousEmployeeCode = @record.EmployeeCode;
                        previousSiteCode = @record.SiteCode;
                    }

                    var line = WriteDetailLine(@record);
                    if (!string.IsNullOrEmpty(line))
                        writer.WriteLine(line);
                }

                // flush the writer
                writer.Flush();
            }
        }

        /// <summary>
        /// WriteFileHeader := Version Source DateCreated DateDue Blank TimeCreated Hours
        /// </summary>
        private static string WriteFileHeader(DateTime weekEnding)
        {
            var parts = new List<string>(FileHeaderFieldCount);
            parts.Add(MeridianPayrollExporter.Version);
            parts.Add(MeridianPayrollExporter.Source);
            parts.Add(DateTime.Today.ToString(MeridianPayrollExporter.DateFormat));
            parts.Add(weekEnding.ToString(MeridianPayrollExporter.DateFormat));
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(DateTime.Now.ToString(MeridianPayrollExporter.TimeFormat));
            parts.Add(MeridianPayrollExporter.HoursFormat);
            return string.Join(Separator, parts);
        }

        /// <summary>
        /// WriteEmployeeHeader := EmployeeCode SiteCode Blank Blank Blank Blank Blank
        /// </summary>
        private static string WriteEmployeeHeader(PayrollExportRecord @record)
        {
            var parts = new List<string>(EmployeeHeaderFieldCount);
            parts.Add(@record.EmployeeCode);
            parts.Add(@record.SiteCode);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);

            return string.Join(Separator, parts);
        }

        /// <summary>
        /// Write Detail Line
        /// </summary>
        /// <param name="record"></param>
        private static string WriteDetailLine(PayrollExportRecord @record)
        {
            switch (@record.ItemCategoryId)
            {
                case 6: // Sick Leave
                    return WriteSickLeaveTransaction(@record);
                case 7: // Annual Leave 
                case 19: // Annual Leave Loading
                case 20: // Annual Leave
                    return WriteAnnualLeaveTransaction(@record);
                case 1: // Base Rate
                case 3: // Penalty
                case 5: // Overtime
                    return WriteHourByRateTransaction(@record);
                case 10: // Long Service Leave
                    return WriteLongServiceLeaveTransaction(@record);
                case 14: // Rostered Day Off
                    return WriteRDOTransaction(@record);
                case 2: // Allowance 
                case 4: // Deductions
                case 15: // RDO Accrued
                case 16: // Taxable Fixed Allowances
                case 17: // Not Allowances
                    return WriteNonStandardAdditionsAndDeductionsTransaction(@record);
                default: // Compassionate Leave, Jury Duty Leave, Maternity Leave, ...
                         // Other pay item types
                    return WriteOtherLeaveTransaction(@record);
            }
        }

        /// <summary>
        /// WriteSickLeaveTransaction: TransactionIdentifier SickLeave Rate Department Hours Processed AdvisedPay Blank AdvisedAmend Blank
        /// </summary>
        private static string WriteSickLeaveTransaction(PayrollExportRecord @record)
        {
            var parts = new List<string>(SickLeaveFieldCount);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.SickLeave);
            parts.Add(@record.Rate.ToString());
            parts.Add(@record.DepartmentCode);
            parts.Add((@record.Quantity * MinutesPerHour).ToString());
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);

            return string.Join(Separator, parts);
        }

        /// <summary>
        /// WriteAnnualLeaveTransaction := TransactionIdentifier AnnualLeave Rate Department Hours Processed AdvisedPay Blank AdvisedAmend Blank
        /// </summary>
        /// <param name="record"></param>
        private static string WriteAnnualLeaveTransaction(PayrollExportRecord @record)
        {
            var parts = new List<string>(AnnualLeaveFieldCount);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.AnnualLeave); 
            parts.Add(@record.Rate.ToString());
            parts.Add(@record.DepartmentCode);
            parts.Add((@record.Quantity * MinutesPerHour).ToString());
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            return string.Join(Separator, parts);
        }

        /// <summary>
        /// WriteHourByRateTransaction := TransactionIdentifier HourByRate Rate Department Hours1 Hours1.5 Hours2 OtherFactor OtherHours Blank WorkDate Blank
        /// </summary>
        /// <param name="record"></param>
        private static string WriteHourByRateTransaction(PayrollExportRecord @record)
        {
            var parts = new List<string>(HoursByRateFieldCount);
            decimal processedHours = @record.Quantity * MinutesPerHour;

            bool hoursExported = false;
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.HourByRate); 
            parts.Add(@record.Rate.ToString());
            parts.Add(@record.DepartmentCode);

            if (@record.OvertimeFactor <= 1.0M)
            {
                parts.Add(processedHours.ToString());
                hoursExported = true;
            }
            else
                parts.Add("0");

            if (@record.OvertimeFactor == 1.5M)
            {
                parts.Add(processedHours.ToString());
                hoursExported = true;
            }
            else
                parts.Add("0");

            if (@record.OvertimeFactor == 2.0M)
            {
                parts.Add(processedHours.ToString());
                hoursExported = true;
            }
            else
                parts.Add("0");

            if (hoursExported == true)
            {
                parts.Add("0");
                parts.Add("0");
            }
            else
            {
                parts.Add(@record.OvertimeFactor.ToString());
                parts.Add(processedHours.ToString());
            }

            parts.Add("0");
            parts.Add(@record.RosterDetailDate.ToString(MeridianPayrollExporter.DateFormat));

            parts.Add(MeridianPayrollExporter.BlankField);

            return string.Join(Separator, parts);
        }

        /// <summary>
        /// WriteLongServiceLeaveTransaction := TransactionIdentifier LongServiceLeave Rate Department Hours Processed AdvisedPay Blank AdvisedAmend Blank
        /// Returns a string of a payment
        /// </summary>
        private static string WriteLongServiceLeaveTransaction(PayrollExportRecord @record)
        {
            var parts = new List<string>(LongServiceLeaveFieldCount);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.LongServiceLeave);
            parts.Add(@record.Rate.ToString());
            parts.Add(@record.DepartmentCode);
            parts.Add((@record.Quantity * MinutesPerHour).ToString());
            parts.Add(MeridianPayrollExporter.BlankField);

            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);

            return string.Join(Separator, parts);
        }

        private static string WriteRDOTransaction(PayrollExportRecord @record)
        {
            // RDO transactions are not exported.
            return string.Empty;
        }

        /// <summary>
        /// WriteNonStandardAdditionsAndDeductionsTransaction := TransactionIdentifier NonStandardAdditionsAndDeductions Blank AddDedCode Blank Rate Blank Units Dollars Blank AdvisedRate Department AppliedFromDate Blank
        /// </summary>
        /// <param name="record"></param>
        private static string WriteNonStandardAdditionsAndDeductionsTransaction(PayrollExportRecord @record)
        {
            List<string> parts = new List<string>(NonStandardAdditionsAndDeductionsFieldCount);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.NonStandardAdditionsAndDeductions);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(@record.ItemCode);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(@record.Rate.ToString());
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(@record.Quantity.ToString());
            parts.Add((@record.Quantity * (decimal)@record.Rate).ToString());
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(@record.Rate.ToString());
            parts.Add(@record.DepartmentCode);
            parts.Add(@record.ApplicableFrom.ToString(MeridianPayrollExporter.DateFormat));
            parts.Add(MeridianPayrollExporter.BlankField);

            return string.Join(Separator, parts);
        }

        private static string WriteOtherLeaveTransaction(PayrollExportRecord @record)
        {
            var parts = new List<string>(OtherLeaveFieldCount);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.OtherLeave);
            parts.Add(@record.Rate.ToString());
            parts.Add(@record.DepartmentCode);
            parts.Add((@record.Quantity * MinutesPerHour).ToString());
            parts.Add(@record.ApplicableFrom.ToString(MeridianPayrollExporter.DateFormat));
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);
            parts.Add(MeridianPayrollExporter.BlankField);

            return string.Join(Separator, parts);
        }
    }
}
