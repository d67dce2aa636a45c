/*
 * Reads employees from a comma-separated text stream, one employee per line after a header line.
 * Import reads lines through a StreamReader, splits each with SplitCsvLine into at least 37
 * fields, and maps fields 0 to 36 by position onto a new Employee. The Parse helpers turn that
 * text into enums, numbers, dates and flags, falling back to defaults instead of failing. A
 * malformed value therefore gives a default field rather than a rejected row. The parsed employees
 * are returned together as a list once the whole stream has been read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.EmployeeImporter
{
	public class EmployeeStreamImporter
	{
		#region Private Methods

		/// <summary>
		/// Turns null into an empty string so callers can use Equals or ToUpperInvariant on the
		/// result without a null check; any other input, whitespace included, comes back unchanged.
		/// </summary>
		private static string ParseString(string input)
		{
			if (string.IsNullOrEmpty(input))
				return string.Empty;
		
			return input;
		}
		
		/// <summary>
		/// Matches the text case-insensitively against four exact spellings, so "part time" maps to
		/// PartTime but "PartTime" falls through to a WorkType built with its parameterless
		/// constructor.
		/// </summary>
		private WorkType ParseWorkType(string input)
		{
			var workType = ParseString(input);

			if (workType.Equals("Casual", StringComparison.InvariantCultureIgnoreCase))
				return new WorkType(WorkTypeCode.Casual);

			if (workType.Equals("Salary", StringComparison.InvariantCultureIgnoreCase))
				return new WorkType(WorkTypeCode.Salary);

			if (workType.Equals("Part Time", StringComparison.InvariantCultureIgnoreCase))
				return new WorkType(WorkTypeCode.PartTime);

			if (workType.Equals("Full Time", StringComparison.InvariantCultureIgnoreCase))
				return new WorkType(WorkTypeCode.FullTime);

			return new WorkType();
		}

		/// <summary>
		/// Unknown or blank text yields Normal, the same result as the text "Normal".
		/// </summary>
		private static PayrollReporting ParsePayrollReporting(string input)
		{
			var payrollReporting = ParseString(input);

			if (payrollReporting.Equals("Normal", StringComparison.InvariantCultureIgnoreCase))
			{
				return PayrollReporting.Normal;
			}

			if (payrollReporting.Equals("Contractor", StringComparison.InvariantCultureIgnoreCase))
			{
				return PayrollReporting.Contractor;
			}
			
			if (payrollReporting.Equals("SpecialWorkingConditions", StringComparison.InvariantCultureIgnoreCase))
			{
				return PayrollReporting.SpecialWorkingConditions;
			}

			return PayrollReporting.Normal;
		}

		/// <summary>
		/// Unknown or blank text yields Current.
		/// </summary>
		private static EmploymentStatus ParseEmployeeStatus(string input)
		{
			var employeeStatus = ParseString(input);

			if (employeeStatus.Equals("Current", StringComparison.InvariantCultureIgnoreCase))
				return EmploymentStatus.Current;

			if (employeeStatus.Equals("Pending", StringComparison.InvariantCultureIgnoreCase))
				return EmploymentStatus.Pending;

			if (employeeStatus.Equals("Terminated", StringComparison.InvariantCultureIgnoreCase))
				return EmploymentStatus.Terminated;

			return EmploymentStatus.Current;
		}
		
		/// <summary>
		/// Only "Male" in any case gives Male; blank or any other text gives Female.
		/// </summary>
		private static int ParseSex(string input)
		{
			var sex = ParseString(input);

			if (sex.Equals("Male", StringComparison.InvariantCultureIgnoreCase))
				return EmployeeSexType.Male;

			return EmployeeSexType.Female;
		}

		/// <summary>
		/// Uses int.TryParse with the current culture, so "12" gives 12, while blank, non-numeric
		/// or out-of-range text such as "3000000000" gives defaultValue.
		/// </summary>
		private static int ParseInt(string input, int defaultValue)
		{
			int result;
			if (int.TryParse(input, out result))
			{
				return result;
			}

			return defaultValue;
		}

		/// <summary>
		/// Same fallback pattern as ParseInt, using decimal.TryParse and the current culture's
		/// number format.
		/// </summary>
		private static decimal ParseDecimal(string input, decimal defaultValue)
		{
			decimal result;
			if (decimal.TryParse(input, out result))
			{
				return result;
			}

			return defaultValue;
		}

		/// <summary>
		/// DateTime.TryParse follows the current culture, so the accepted day and month order
		/// depends on the machine's regional settings; unparseable text yields defaultValue.
		/// </summary>
		private static DateTime ParseDateTime(string input, DateTime defaultValue)
		{
			DateTime result;
			if (DateTime.TryParse(input, out result))
			{
				return result;
			}

			return defaultValue;
		}

		/// <summary>
		/// Accepts only "true" or "false" in any case; anything else, such as "1" or "yes", gives
		/// false.
		/// </summary>
		private static bool ParseBool(string input)
		{
			bool result;
			if (bool.TryParse(input, out result))
			{
				return result;
			}

			return false;
		}

		/// <summary>
		/// Splits on commas outside double quotes, and inside quotes a doubled quote becomes one
		/// literal quote, e.g. a,"b,c","""" gives a, b,c and a single quote character. Padding with
		/// empty strings up to minCount keeps indexing below minCount in range; extra fields are
		/// kept.
		/// </summary>
		private static string[] SplitCsvLine(string input, int minCount)
		{
			var fields = new List<string>();
			var current = new System.Text.StringBuilder();
			var inQuotes = false;
			for (var i = 0; i < input.Length; i++)
			{
				var c = input[i];
				if (inQuotes)
				{
					if (c == '"')
					{
						if (i + 1 < input.Length && input[i + 1] == '"') { current.Append('"'); i++; }
						else inQuotes = false;
					}
					else current.Append(c);
				}
				else if (c == '"') inQuotes = true;
				else if (c == ',') { fields.Add(current.ToString()); current.Length = 0; }
				else current.Append(c);
			}
			// Adds the last field, so an empty line yields one empty field and a trailing comma
			// yields a trailing empty field.
			fields.Add(current.ToString());
			while (fields.Count < minCount) fields.Add(string.Empty);
			return fields.ToArray();
		}
		#endregion

		/// <summary>
		/// An empty stream, or one holding only a header, gives an empty list.
		/// </summary>
		public IEnumerable<Employee> Import(Stream stream)
		{
			var result = new List<Employee>();

			var line = 0;
			// Disposing the StreamReader also closes the caller's stream.
			using (var streamReader = new StreamReader(stream))
			{
				string streamLine = null;
				while ((streamLine = streamReader.ReadLine()) != null)
				{
					// Every physical line is counted, blank ones included, so only the very first
					// line is treated as the header.
					line++;
					// Splitting happens before the header and blank checks, so those lines are
					// split and then discarded.
					var values = SplitCsvLine(streamLine, 37);

					if (line == 1)
					{ continue; }

					// Whitespace-only lines are skipped; a line holding only commas is not, and
					// produces an employee with all default values.
					if (string.IsNullOrWhiteSpace(streamLine))
					{ continue; }

					var employee = new Employee();
					employee.PayrollCode = ParseString(values[0]).ToString();
					employee.Salutation.Description = ParseString(values[1]);
					// Names are stored upper-cased with the invariant culture, and GivenName below
					// copies the upper-cased first name.
					employee.FirstName = ParseString(values[2]).ToUpperInvariant();
					employee.LastName = ParseString(values[3]).ToUpperInvariant();
					employee.GivenName = employee.FirstName;
					employee.Sex = ParseSex(values[4]);
					// Unparseable dates become DateTime.MinValue and unparseable amounts become 0;
					// the row is still imported.
					employee.DateOfBirth = ParseDateTime(values[5], DateTime.MinValue);
					employee.WorkType = ParseWorkType(values[6]);
					employee.SalaryWeeklyAmount = ParseDecimal(values[7], 0);
					employee.WorkingHours.Description = ParseString(values[8]);
					employee.StartDate = ParseDateTime(values[9], DateTime.MinValue);
					employee.PreferredHours = ParseInt(values[10], 0);
					employee.PayrollReporting = ParsePayrollReporting(values[11]);
					employee.EmployeeStatusCode = ParseEmployeeStatus(values[12]);
					
					// One type classification marked IsFirst is created per row; columns 13 and 15
					// are written onto it, while column 14 goes to the employee's wage award.
					var employeeType = new EmployeeTypeClassification();
					employeeType.IsFirst = true;
					employee.EmployeeTypeClassification.Add(employeeType);
					employeeType.EmployeeType.Description = ParseString(values[13]);
					
					employee.WageAward.Description = ParseString(values[14]);
					employeeType.WageClassification.Category = ParseInt(values[15], 0);
					employee.DefaultArea.RevenueSite.Description = ParseString(values[16]);
					employee.DefaultArea.Description = ParseString(values[17]);
					employee.Address1 = ParseString(values[18]);
					employee.Address2 = ParseString(values[19]);
					employee.Suburb = ParseString(values[20]);
					employee.Postcode = ParseString(values[21]);
					employee.State.Description = ParseString(values[22]);
					employee.HomePhone = ParseString(values[23]);
					employee.MobilePhone = ParseString(values[24]);
					employee.Email = ParseString(values[25]);
					employee.ContactName = ParseString(values[26]);
					employee.ContactPhone = ParseString(values[27]);
					// Column 28 must read true or false to set PayrollExtras; other text leaves it
					// false.
					employee.PayrollExtras = ParseBool(values[28]);
					employee.TaxFileNumber = ParseString(values[29]);
					employee.BankStateBranch = ParseString(values[30]);
					employee.AccountNo = ParseString(values[31]);
					employee.AccountName = ParseString(values[32]);
					employee.TaxScale.Description = ParseString(values[33]);
					employee.Superfund.Description = ParseString(values[34]);
					employee.MemberNumber = ParseString(values[35]);
					employee.Comments = ParseString(values[36]);
					
					result.Add(employee);
				}
			}

			return result;
		}
	}
}
