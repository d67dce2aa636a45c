/*
 * Hands a cost recalculation request to its view: the user, the group and the week-ending dates go
 * straight to the view's Display as two date lists, one for scheduled and one for actual costs.
 * The single-list overload uses the cost type to pick which of the two gets the given dates, and
 * sends an empty list for the other.
 */
using System;
using System.Collections.Generic;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class RecalculateCostsPresenter : IDisposable
    {
        IRecalculateCostsView mView;

        public RecalculateCostsPresenter(IRecalculateCostsView view)
        {
            mView = view;
        }

        public void CalculateCosts(Workforce.LorlaTor.Core.SecurityUser user, Guid groupId, IEnumerable<DateTime> weekendingList, Workforce.LorlaTor.Core.CostType costType)
        {
            if (costType == Workforce.LorlaTor.Core.CostType.Scheduled)
                CalculateCosts(user, groupId, new System.Collections.Generic.List<DateTime>(), weekendingList);
            else
                CalculateCosts(user, groupId, weekendingList, new System.Collections.Generic.List<DateTime>());
        }

        public void CalculateCosts(Workforce.LorlaTor.Core.SecurityUser user, Guid groupId, IEnumerable<DateTime> scheduledList, IEnumerable<DateTime> actualList)
        {
            mView.Display(user, groupId, scheduledList, actualList);
        }

        #region IDisposable Members

        /// <summary>
        /// Disposing the presenter disposes the view it was given.
        /// </summary>
        public void Dispose()
        {
            mView.Dispose();
        }

        #endregion
    }
}
