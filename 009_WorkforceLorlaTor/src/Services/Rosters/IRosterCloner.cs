/*
 * Copies existing roster details into a new collection for a given site target and weekending.
 */
using System;
using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters
{
    public interface IRosterCloner
    {
        #region Methods
        Collection<RosterDetail> CloneRoster(System.Collections.Generic.IEnumerable<RosterDetail> existing, SiteTarget siteTarget, DateTime weekending);
        #endregion Methods
    }
}
