using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
	/// <summary>
	/// Writes a Talent2 pay file: one comma-separated line per record with client, pay process number,
	/// employee, pay number, pay component, current hours, rate, DollInd, allowance/deduction value,
	/// cost centre, cost hours, cost value, tax periods, rate set and the leave dates (dd/MM/yyyy,
	/// empty when not leave). Nothing is written when a record lacks its employee or pay component;
	/// the messages then say which.
	/// </summary>
	public class Talent2PayrollExporter
	{
		private const string DateFormat = "dd/MM/yyyy";

		private readonly List<PayrollMessage> m_messages = new List<PayrollMessage>();

		public IEnumerable<PayrollMessage> Messages
		{
			get { return m_messages; }
		}

		public bool ExportPayroll(Stream output, IEnumerable<Talent2ExportRecord> records)
		{
			m_messages.Clear();

			foreach (var record in records)
			{
				if (string.IsNullOrEmpty(record.EmployeeId))
					m_messages.Add(new PayrollMessage("Payroll Employee code not found", record.CostCentre));
				if (string.IsNullOrEmpty(record.PayComponentNumber))
					m_messages.Add(new PayrollMessage("Payroll Code not found", record.EmployeeId));
			}

			if (m_messages.Any())
				return false;

			using (var writer = new StreamWriter(output))
			{
				foreach (var record in records)
				{
					var fields = new List<string>();
					fields.Add(record.ClientId);
					fields.Add(record.PayProcessNumber);
					fields.Add(record.EmployeeId);
					fields.Add(record.PayNumber);
					fields.Add(record.PayComponentNumber);
					fields.Add(Number(record.CurrentHours));
					fields.Add(Number(record.RateAmount));
					fields.Add(record.DollInd);
					fields.Add(Number(record.AllowanceDeductionValue));
					fields.Add(record.CostCentre);
					fields.Add(Number(record.CostHours));
					fields.Add(Number(record.CostValue));
					fields.Add(Number(record.TaxPeriods));
					fields.Add(record.RateSet);
					fields.Add(FormatDate(record.LeaveDateFrom));
					fields.Add(FormatDate(record.LeaveDateTo));
					writer.WriteLine(string.Join(",", fields));
				}
			}

			return true;
		}

		private static string Number(decimal value)
		{
			return value.ToString("0.00", CultureInfo.InvariantCulture);
		}

		private static string FormatDate(DateTime date)
		{
			return date == DateTime.MinValue ? string.Empty : date.ToString(DateFormat, CultureInfo.InvariantCulture);
		}
	}
}
