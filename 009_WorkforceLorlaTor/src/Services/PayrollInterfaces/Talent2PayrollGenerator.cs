using System;
using System.Linq;
using System.Collections.Generic;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
	public class Talent2PayrollGenerator : GenericPayrollImporter
	{
		public Talent2PayrollGenerator(IPayrollInterface payrollInterface, IConfiguration configuration)
			: base(payrollInterface, configuration)
		{
		}

		/// <summary>
		/// Groups the payroll export records by week.
		/// </summary>
		/// <returns>
		/// The payroll export records sorted by week.
		/// </returns>
		/// <param name='list'>
		/// List.
		/// </param>
		/// <param name="weekending">Period end date</param>
		protected override IEnumerable<PayrollExportRecord> GroupWeekly(IEnumerable<PayrollExportRecord> list, DateTime weekending)
		{
			// group by...
			var items = list.GroupBy(o => new {
				o.AreaId,
				o.EmployeeCode,
				o.DepartmentCode,
				o.LastName,
				o.FirstName,
				o.ItemCode,
				o.Comment,
				o.Rate,
				o.ProRataTax,
				o.SiteCode,
				o.IsSuperGuarantee,
				o.IsDeduction,
				o.IsAllowance,
				o.IsSalary,
				o.IsLeave,
				ApplicableFrom = o.IsLeave ? o.ApplicableFrom : DateTime.MinValue,
				ApplicableTo = o.IsLeave ? o.ApplicableTo : DateTime.MinValue
				// originally we used this to attempt to seperate each occurance of leave as
				// different PayrollExportRecords but talent ignores this field anyway and
				// sums up what we've done. It's expected that there are better ways to strip
				// overlapping spells of entitlements as well
			}).Select(group => new {
				group.Key,
				Quantity = group.Sum(x => x.Quantity),
				Amount = group.Sum(x => x.Amount)
			});

			// output into nice list
			var l = new List<PayrollExportRecord>();
			foreach (var g in items) {
				var record = new PayrollExportRecord {
					Amount = g.Amount,
					Quantity = g.Quantity,
					Rate = g.Key.Rate,
					AreaId = g.Key.AreaId,
					Comment = g.Key.Comment,
					DepartmentCode = g.Key.DepartmentCode,
					EmployeeCode = g.Key.EmployeeCode,
					ItemCode = g.Key.ItemCode,
					LastName = g.Key.LastName,
					FirstName = g.Key.FirstName,
					ProRataTax = g.Key.ProRataTax,
					PeriodEnding = weekending,
					IsAllowance = g.Key.IsAllowance,
					IsDeduction = g.Key.IsDeduction,
					IsSuperGuarantee = g.Key.IsSuperGuarantee,
					SiteCode = g.Key.SiteCode,
					IsLeave = g.Key.IsLeave,
					ApplicableFrom = g.Key.ApplicableFrom,
					ApplicableTo = g.Key.ApplicableTo,
					IsSalary = g.Key.IsSalary
				};
				l.Add(record);
			}

			// finally sort by employee code
			return l.OrderBy(o => o.EmployeeCode).ThenBy(o => o.ApplicableFrom);
		}
	}
}
