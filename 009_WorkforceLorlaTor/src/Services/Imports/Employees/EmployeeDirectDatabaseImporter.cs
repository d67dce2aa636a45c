/*
 * Loads employee import records straight from a database query instead of an uploaded stream. The
 * importer checks its connection string and SQL up front and keeps the connection string in
 * ImportType.Filename. On Import() it hands both to a private reader built on BaseDBManager. That
 * reader runs the query once and maps the known column names to ordinals. It then turns each row
 * into an EmployeeImportRecord, setting only the fields whose columns the query returned.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Linq;
using System.Collections.Generic;
using RENDALOR.Database.Core;
using log4net;

namespace Workforce.LorlaTor.Services.Imports.Employees
{
	public class EmployeeDirectDatabaseImporter : EmployeeStreamImporter
	{
		/// <summary>
		/// SQL text run by Import(); set once in the constructor and never null or empty after it.
		/// </summary>
		string mSQL;

		/// <summary>
		/// Both arguments must be non-empty; null or "" for either throws ArgumentException before
		/// any state is set.
		/// </summary>
		public EmployeeDirectDatabaseImporter(string connectionString, string sql)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentException("connectionString must be set");
			if (String.IsNullOrEmpty(sql))
				throw new ArgumentException("sql must be set");

			this.ImportType.Code = GenericImportTypeCode.DirectDatabase;
			// The connection string is stored in ImportType.Filename, and Import() reads it back
			// from there, so changing that property changes the database queried.
			this.ImportType.Filename = connectionString;
			this.mSQL = sql;
		}

		/// <summary>
		/// Stream input has no meaning here, so this overload always throws; callers must use the
		/// parameterless Import().
		/// </summary>
		public override IEnumerable<EmployeeImportRecord> Import(Stream stream)
		{
			throw new NotImplementedException("Use the Import() function with no parameters instead");
		}

		public override IEnumerable<EmployeeImportRecord> Import()
		{
			// A new reader, and so a new connection, is made on every call; nothing is kept
			// between imports.
			var reader = new EmployeeDatabaseReader(this.ImportType.Filename);
			return reader.Read(this.mSQL);
		}
		
		private class EmployeeDatabaseReader : BaseDBManager
		{
			private static readonly ILog log = LogManager.GetLogger(typeof(EmployeeDatabaseReader));
			
			public EmployeeDatabaseReader(string connectionString) : base(connectionString)
			{}
			
			/// <summary>
			/// Names the ordinal mapping is built from; each name read in ReadCurrentRow appears
			/// here, so a new column needs an entry here as well as a read below.
			/// </summary>
			private static string[] Columns = {
				"ADDRESS1",
				"ADDRESS2",
				"CALENDAR",
				"COMMENTS",
				"CONTACTNAME",
				"CONTACTPHONE",
				"DOB",
				"DEFAULTAREA",
				"EMAIL",
				"EMPLOYEECODE",
				"EMPLOYEETYPE",
				"FIRSTNAME",
				"GENDER",
				"LASTNAME",
				"LIMITBYAREA",
				"MEMBERNUMBER",
				"PAYROLLCYCLE",
				"PAYROLLREPORTING",
				"PHONEHOME",
				"PHONEMOBILE",
				"POSTCODE",
				"PREFERREDHOURS",
				"SALARYWEEKLYAMOUNT",
				"SALUTATION",
				"SITECODE",
				"STARTDATE",
				"STATE",
				"SUBURB",
				"SUPERFUND",
				"TAXFILENUMBER",
				"TERMINATIONDATE",
				"WAGERATES",
				"WORKINGHOURS"
			};
			
			/// <summary>
			/// Copies one row into a fresh record. Each column is looked up by name, and a negative
			/// ordinal means the query did not return it. In that case the matching property keeps
			/// its initial value rather than being overwritten. Each ValueAs call passes a
			/// type-specific third argument.
			/// </summary>
			static EmployeeImportRecord ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
			{
				var rec = new EmployeeImportRecord();
				
				int i = mapping.GetColumnOrdinal("ADDRESS1");
				if (i >= 0)
					rec.Address1 = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("ADDRESS2");
				if (i >= 0)
					rec.Address2 = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("CALENDAR");
				if (i >= 0)
					rec.CalendarDescription = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("COMMENTS");
				if (i >= 0)
					rec.Comments = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("CONTACTNAME");
				if (i >= 0)
					rec.ContactName = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("CONTACTPHONE");
				if (i >= 0)
					rec.ContactPhone = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("DOB");
				if (i >= 0)
					rec.DateOfBirth = DBUtilities.ValueAs<DateTime>(reader, i, DateTime.MinValue);
				
				i = mapping.GetColumnOrdinal("DEFAULTAREA");
				if (i >= 0)
					rec.DefaultAreaDescription = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("EMAIL");
				if (i >= 0)
					rec.Email = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("EMPLOYEECODE");
				if (i >= 0)
					rec.EmployeeCode = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("EMPLOYEETYPE");
				if (i >= 0)
					rec.EmployeeTypeDescription = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("FIRSTNAME");
				if (i >= 0)
					rec.FirstName = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("GENDER");
				if (i >= 0)
					rec.Gender = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("LASTNAME");
				if (i >= 0)
					rec.LastName = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("MEMBERNUMBER");
				if (i >= 0)
					rec.MemberNumber = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("PAYROLLCYCLE");
				if (i >= 0)
					rec.PayrollCycleDescription = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("PAYROLLREPORTING");
				if (i >= 0)
					rec.PayrollReportingDescription = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				// Unlike the other fields, whether this column was present is recorded in
				// LimitByAreaSpecified, so a missing column can be told apart from a returned
				// false.
				i = mapping.GetColumnOrdinal("LIMITBYAREA");
				if (i >= 0) {
					rec.LimitByArea = DBUtilities.ValueAs<bool>(reader, i, true);
					rec.LimitByAreaSpecified = true;
				}
				else
					rec.LimitByAreaSpecified = false;
				
				i = mapping.GetColumnOrdinal("PHONEHOME");
				if (i >= 0)
					rec.PhoneHome = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("PHONEMOBILE");
				if (i >= 0)
					rec.PhoneMobile = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("POSTCODE");
				if (i >= 0)
					rec.PostCode = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("PREFERREDHOURS");
				if (i >= 0)
					rec.PreferredHours = DBUtilities.ValueAs<decimal>(reader, i, 0.0M);
				
				i = mapping.GetColumnOrdinal("SALARYWEEKLYAMOUNT");
				if (i >= 0)
					rec.SalaryWeeklyAmount = DBUtilities.ValueAs<decimal>(reader, i, 0.0M);
				
				i = mapping.GetColumnOrdinal("SALUTATION");
				if (i >= 0)
					rec.Salutation = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("SITECODE");
				if (i >= 0)
					rec.SiteCode = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("STARTDATE");
				if (i >= 0)
					rec.StartDate = DBUtilities.ValueAs<DateTime>(reader, i, DateTime.MinValue);
				
				i = mapping.GetColumnOrdinal("STATE");
				if (i >= 0)
					rec.StateDescription = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("SUBURB");
				if (i >= 0)
					rec.Suburb = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("SUPERFUND");
				if (i >= 0)
					rec.SuperFundDescription = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("TAXFILENUMBER");
				if (i >= 0)
					rec.TaxFileNumber = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				i = mapping.GetColumnOrdinal("TERMINATIONDATE");
				if (i >= 0)
					rec.TerminationDate = DBUtilities.ValueAs<DateTime>(reader, i, DateTime.MinValue);
				
				// The text is split on commas and each piece parsed on its own; pieces that fail
				// to parse are dropped silently, so "1.00,x,3.10" yields [1.00, 3.10]. An empty
				// value leaves WageRates unset.
				i = mapping.GetColumnOrdinal("WAGERATES");
				if (i >= 0) {
					// wage rates are seperate by comma as "1.00,2.15,3.10"
					var strWageRates = DBUtilities.ValueAs<string>(reader, i, String.Empty);
					if (!String.IsNullOrEmpty(strWageRates)) {
						var split = strWageRates.Split(',');
						var list = new System.Collections.Generic.List<decimal>(split.Count());
						foreach (var t in split) {
							decimal rate;
							// Decimal.TryParse follows the current culture, so the accepted
							// decimal separator depends on the machine's settings.
							if (Decimal.TryParse(t, out rate))
								list.Add(rate);
						}
						
						rec.WageRates = list;
					}
				}
				
				i = mapping.GetColumnOrdinal("WORKINGHOURS");
				if (i >= 0)
					rec.WorkingHoursDescription = DBUtilities.ValueAs<string>(reader, i, String.Empty);
				
				return rec;
			}
			
			/// <summary>
			/// Reads every row into a list before returning, so the connection is already closed
			/// when the caller enumerates the result. Empty SQL throws ArgumentException.
			/// </summary>
			public IEnumerable<EmployeeImportRecord> Read(string sql)
			{
				if (String.IsNullOrEmpty(sql))
					throw new ArgumentException("SQL must be set");

				var data = new List<EmployeeImportRecord>();
				using (var conn = GetConnection()) {
					conn.Open();
					try {
						using (var command = DBUtilities.CreateDefaultCommand(conn)) {
							command.CommandText = sql;
							using (var reader = command.ExecuteReader()) {
								// The mapping is built once from the reader before the first
								// Read(), and the same ordinals serve every row.
								var mapping = new DatabaseOrdinalMapping(reader, Columns);
								while (reader.Read())
									data.Add(ReadCurrentRow(reader, mapping));
							}
						}
					}
					catch (Exception e) {
						// Failures while creating the command, executing it or reading any row are
						// logged and rethrown unchanged, and the records read so far are
						// discarded.
						log.Error("Error occurred in Read:", e);
						throw;
					}
					finally {
						conn.Close();
					}
				}
				return data;
			}
		}
	}
}
