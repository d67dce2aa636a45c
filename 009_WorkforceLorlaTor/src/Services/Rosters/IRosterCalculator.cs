using System;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Rosters
{
    /// <summary>
    /// The RosterCalculator object is responsible for performing the tasks to calculate 
    /// a Roster. This class will interogate the Roster, its related RosterDetail objects
    /// and then use the attributes to calculate how much the Area will cost for that 
    /// Week Ending.
    /// </summary>
    public interface IRosterCalculator
    {
        #region Methods

        bool ActivateRoster(Roster roster, PayrollContainer container);

        PayrollContainer CalculateContainer(Guid userId, DateTime weekending, Guid groupId, CostType costType);
        PayrollContainer CalculateContainer(Guid userId, Guid rosterId, DateTime weekending, Guid groupId, CostType costType);

        bool CompleteRoster(Roster roster, PayrollContainer container);

        /// <summary>
        /// Generic Area Number when allocating new roster
        /// </summary>
        Roster CreateCompletedRoster(Area area, DateTime weekending);

        /// <summary>
        /// Generic roster number when allocating new roster
        /// </summary>
        Roster CreateRoster(Area area, DateTime weekending, RosterStatus rosterStatus);

        /// <summary>
        /// Given an area and a weekending, calculate the costs/penalites and return the roster
        /// of payroll activities
        /// </summary>
        bool Forecast(PayrollContainer container);

        bool Process(PayrollContainer container);

        bool RecalculateCosts(PayrollContainer container);

        bool RecalculateCosts(Roster roster, PayrollContainer container);

        void SaveAreaHourlyWages(PayrollContainer container);

        void SaveAreaHourlyWages(Roster roster, PayrollContainer container);

        WeeklyStatus CheckWeeklyStatus(DateTime weekending, Guid groupId);
        #endregion Methods
    }
}
