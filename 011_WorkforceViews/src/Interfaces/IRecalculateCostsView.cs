/*
 * Disposable contract with one method that receives everything at once: a user, a group Guid, and
 * scheduled and actual date sequences.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface IRecalculateCostsView : IDisposable
    {
        void Display(SecurityUser user, Guid groupId, IEnumerable<DateTime> scheduledList, IEnumerable<DateTime> actualList);
    }
}
