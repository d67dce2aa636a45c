/*
 * Reads site targets for an employee, an Area object or an area Guid, or lists them all. It also
 * maintains them within a group: creating, updating by id and updating by site id through
 * UpdateHireachy.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ISiteTargetReader
    {
        SiteTarget RetrieveSiteTargetForEmployee(Employee employee);
        SiteTarget RetrieveBestSiteTarget(Area area);
        SiteTarget RetrieveSiteTargetForArea(Guid areaId);
        Collection<SiteTarget> RetrieveSiteTargets();

        #region General
        Collection<SiteTarget> RetrieveList(Guid groupId);
        void Create(SiteTarget siteTarget);
        void Update(Guid id, SiteTarget siteTarget);
        void UpdateHireachy(Guid siteId, SiteTarget siteTarget);
        #endregion
    }
}
