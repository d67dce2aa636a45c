/*
 * Records each week's status for a group. A record is keyed by the pair of weekending and group id
 * rather than its own id, so Retrieve, Update and Delete all take both. Finalise and Unfinalise
 * report success as a bool.
 */
using System;
using System.Collections.Generic;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    /// <summary>
    /// Stores information about the weekending and the status of that
    /// week.
    /// </summary>
    public interface IWeeklyStatusManager
    {
        #region Methods

        DateTime RetrieveLastFinalised(Guid groupId);

        #region General Methods
        void            Create(WeeklyStatus weeklyStatus);
        void            Delete(DateTime weekending, Guid groupId);
        WeeklyStatus    Retrieve(DateTime weekending, Guid groupId);
        IEnumerable<WeeklyStatus>   RetrieveList(Guid groupId);
        /// <summary>
        /// A call with only a group id binds to the overload above, because C# prefers the
        /// non-params form. Passing one or more codes, for example two, binds here.
        /// </summary>
        IEnumerable<WeeklyStatus>   RetrieveList(Guid groupId, params WeeklyStatusCode[] code);
        void            Update(DateTime weekending, Guid groupId, WeeklyStatus weeklyStatus);
        bool            Unfinalise(WeeklyStatus weeklyStatus);
        bool            Finalise(WeeklyStatus weeklyStatus);
        #endregion General Methods
        #endregion Methods
    }
}
