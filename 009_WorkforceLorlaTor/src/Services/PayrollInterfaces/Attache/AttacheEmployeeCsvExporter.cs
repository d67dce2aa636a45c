/*
 * Exports employees as an Attache import file with one comma-separated row per employee. Export
 * skips employees without a payroll code and records a message for each one. WriteDetail builds
 * each row as exactly 60 positional fields, mapping status, work type, pay method and pay cycle
 * onto single-letter codes. Every field is passed through EscapeField, and dates go through
 * FormatDate.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.Attache
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Text;
    using Core;

    public static class AttacheEmployeeCsvExporter
    {
        #region Fields

        /// <summary>
        /// Only the list's initial capacity; the row's real width comes from the Add calls, which
        /// currently total 60.
        /// </summary>
        private const int FieldCount = 60;
        private const string Comma = ",";
        private const string LeftKey = "<LEFT>";
        private const string AcceptKey = "<F9>";
        private const string DateFormatPrefix = "ddMM";
        private const string DateFormatSuffix = "yyyy";
        private const string Yes = "Y";
        private const string No = "N";
        private const string Month = "M";
        private const string Fortnight = "F";
        private const string Week = "W";
        private const string Hour = "H";
        private const string Bank = "B";
        private const string Cash = "C";
        private const string Cheque = "Q";
        private const string Standard = "S";
        private const string BlankNumber = "0";
        private const string Resident = "R";
        private const string Male = "M";
        private const string Female = "F";
        private const string Terminated = "T";
        private const string FullTime = "F";
        private const string PartTime = "P";
        private const string Casual = "C";
        private const string Other = "O";

        /// <summary>
        /// Pay methods are matched by exact, case-sensitive string equality against these values.
        /// </summary>
        private const string WorkforceBank = "Bank Transfer";
        private const string WorkforceCash = "Cash";
        private const string WorkforceCheque = "Cheque";

        private static readonly string BlankString = string.Empty;

        #endregion Fields

        #region Functions

        /// <summary>
        /// Field order is positional, so inserting or removing an Add shifts every later column.
        /// </summary>
        private static string WriteDetail(Employee employee, PayrollCycle defaultPayrollCycle)
        {
            var fields = new List<string>(FieldCount);

            fields.Add(employee.PayrollCode);
            fields.Add(string.Format("{0} {1}", employee.FirstName, employee.LastName));
            fields.Add(employee.LastName.ToUpperInvariant());
            fields.Add(BlankString);
            fields.Add(employee.Address1);
            fields.Add(employee.Address2);
            fields.Add(string.Format("{0} {1}", employee.Suburb, employee.Postcode));
            // The mobile number is preferred; the home phone is used only when mobile is null or
            // empty.
            fields.Add(string.IsNullOrEmpty(employee.MobilePhone) ? employee.HomePhone : employee.MobilePhone);
            fields.Add(BlankString);
            fields.Add(FormatDate(employee.DateOfBirth));
            fields.Add(FormatDate(employee.StartDate));
            fields.Add(FormatDate(employee.TerminationDate));
            fields.Add(BlankString);
            // DefaultClassification and its WageClassification must be non-null; the description
            // is cut to 20 characters.
            fields.Add(StringUtilities.Left(employee.DefaultClassification.WageClassification.Description, 20));
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(BlankString);
            // A Sex value of 0 writes "F"; any other value writes "M".
            fields.Add(employee.Sex == 0 ? Female : Male);
            fields.Add(BlankString);
            fields.Add(employee.ContactName);
            fields.Add(employee.ContactPhone);
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(Standard); //Tax Scale
            fields.Add(BlankString);

            // Terminated status wins over work type. Contract and permanent staff are both written
            // as full-time "F", and unknown work types as "O".
            if (employee.EmployeeStatusCode == EmploymentStatus.Terminated)
                fields.Add(Terminated);
            else if (employee.WorkType.Id == WorkType.Casual.GetKeyValue<int>())
                fields.Add(Casual);
            else if (employee.WorkType.Id == WorkType.Part.GetKeyValue<int>())
                fields.Add(PartTime);
            else if (employee.WorkType.Id == WorkType.Contract.GetKeyValue<int>())
                fields.Add(FullTime);
            else if (employee.WorkType.Id == WorkType.Permanent.GetKeyValue<int>())
                fields.Add(FullTime);
            else
                fields.Add(Other);

            // Any pay method other than cash or cheque, including null, is exported as bank "B".
            if (employee.PayMethod == WorkforceBank)
                fields.Add(Bank);
            else if (employee.PayMethod == WorkforceCash)
                fields.Add(Cash);
            else if (employee.PayMethod == WorkforceCheque)
                fields.Add(Cheque);
            else
                fields.Add(Bank);

            fields.Add(Yes);
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(No);

            var payCycle = employee.PayrollCycle;
            string cycle = BlankString;
            // An employee on the Default cycle takes the caller's default. Cycles other than
            // weekly, fortnightly and monthly leave this field empty.
            if (payCycle == PayrollCycle.Default)
                payCycle = defaultPayrollCycle;

            if (payCycle == PayrollCycle.Weekly)
                cycle = Week;
            else if (payCycle == PayrollCycle.Fortnightly)
                cycle = Fortnight;
            else if (payCycle == PayrollCycle.Monthly)
                cycle = Month;

            fields.Add(cycle);

            fields.Add(BlankString);

            // Casual employees get an hourly "H" rate basis; everyone else reuses the pay-cycle
            // letter computed above.
            fields.Add(employee.WorkType.Id == WorkType.Casual.GetKeyValue<int>() ? Hour : cycle); //Pay Rate Basis
            fields.Add(BlankNumber);
            //Pay Rate
            fields.Add(BlankNumber);
            //Fixed Amount
            fields.Add(BlankNumber); //Sup Percentage
            fields.Add(BlankString);
            fields.Add(BlankNumber);
            fields.Add(BlankString);
            fields.Add(employee.TaxFileNumber);
            fields.Add(BlankString);
            fields.Add(BlankNumber);
            fields.Add(No);
            fields.Add(BlankNumber);
            fields.Add(BlankString);
            fields.Add(Resident);
            fields.Add(No);
            fields.Add(BlankNumber);
            fields.Add(employee.MemberNumber); //Union Number
            fields.Add(BlankString);
            fields.Add(BlankString);
            fields.Add(No);
            fields.Add(AcceptKey);
            fields.Add(AcceptKey);
            // Joining the escaped fields; null fields become empty text because string.Join treats
            // null elements as empty.
            return string.Join(Comma, fields.ConvertAll(EscapeField));
        }

        private static string EscapeField(string field)
        {
            // Only fields containing a comma, quote, CR or LF are quoted, with inner quotes
            // doubled: Jo "JJ" becomes "Jo ""JJ""". Null and empty fields pass through unchanged.
            if (string.IsNullOrEmpty(field) || field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return field;

            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }

        private static string FormatDate(DateTime date)
        {
            // DateTime.MinValue marks an unset date, such as no termination, and is written as an
            // empty field.
            if (date == DateTime.MinValue)
                return BlankString;

            // Day and month come first, then two literal "<LEFT>" tokens, then the year, so 5
            // March 1990 becomes "0503<LEFT><LEFT>1990".
            var sb = new StringBuilder();
            sb.Append(date.ToString(DateFormatPrefix));
            sb.Append(LeftKey);
            sb.Append(LeftKey);
            sb.Append(date.ToString(DateFormatSuffix));
            return sb.ToString();
        }

        #endregion Functions

        #region Methods

        public static void Export(Stream outputStream, IEnumerable<Employee> employees,
            PayrollCycle defaultPayrollCycle, ref Collection<PayrollMessage> messages)
        {
            // Writing starts at the beginning of the stream, so outputStream must be seekable.
            // Disposing the writer also closes the stream.
            outputStream.Position = 0;
            using (var writer = new StreamWriter(outputStream))
            {
                foreach (var employee in employees)
                {
                    // messages must be non-null; the skipped employee is identified by its
                    // ToString text and the remaining employees are still exported.
                    if (string.IsNullOrEmpty(employee.PayrollCode))
                    {
                        messages.Add(new PayrollMessage("Failed to export due to missing Employee Code",
                                                        employee.ToString()));
                        continue;
                    }

                    writer.WriteLine(WriteDetail(employee, defaultPayrollCycle));
                }
            }
        }

        #endregion Methods
    }
}
