/*
 * Declares the operations on hourly wage records per area: summing a weekly wage amount for a
 * group and cost type, and creating, updating, saving, deleting and retrieving records by area,
 * hour and date range.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
	public interface IAreaHourlyWagesManager
	{
		//------------ AreaHourlyWagesManager -----------------
		decimal WeeklyWageAmount( CostType costType, Guid groupId, DateTime weekending );
		/// <summary>
		/// This overload adds an areaId to the group, weekending and cost type arguments of the one
		/// above.
		/// </summary>
		decimal WeeklyWageAmount( CostType costType, Guid groupId, DateTime weekending, Guid areaId );

		bool Update( AreaHourlyWages areaHourlyWages );
		void Create( AreaHourlyWages areaHourlyWages );
		void Delete( AreaHourlyWages areaHourlyWages );
		void DeleteForGroupWeekending(Guid groupId, DateTime weekending, CostType costType);
		/// <summary>
		/// This overload takes a roster id where DeleteForGroupWeekending takes a group id.
		/// </summary>
		void Delete( Guid rosterId, DateTime weekending, CostType costType );
		Core.AreaHourlyWages Retrieve( Guid areaId, DateTime hour, bool actuals );
        System.Collections.Generic.IEnumerable<Core.AreaHourlyWages> RetrieveAreaListForRange(Guid areaId, DateTime startDate, DateTime endDate, bool actuals, Guid groupId, DateTime weekending);
		System.Collections.Generic.IEnumerable<Core.AreaHourlyWages> RetrieveAreaListForRange(Guid siteId, System.Collections.Generic.IEnumerable<Guid> areaList, DateTime startDate, DateTime endDate, bool actuals, Guid groupId, DateTime weekending);
		void Save( AreaHourlyWages areaHourlyWages );
	}
}
