/*
 * Pairs an employee Guid and a day type id with a decimal amount; each property reads and writes
 * its field without checks.
 */
using System;

namespace Workforce.LorlaTor.Services.Database
{
	class BalanceAmount
	{
		private int _dayTypeId;
		private Guid _employeeId;
		/// <summary>
		/// Decimal keeps fractional amounts such as 0.5 exact when added.
		/// </summary>
		private decimal _amount;

		public int DayTypeId
		{
			get { return _dayTypeId; }
			set { _dayTypeId = value; }
		}

		public Guid EmployeeId
		{
			get { return _employeeId; }
			set { _employeeId = value; }
		}

		public decimal Amount
		{
			get { return _amount; }
			set { _amount = value; }
		}
	}
}
