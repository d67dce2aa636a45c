/*
 * Declares roster export records scoped by weekending, group and site. It supports create, update
 * and set, lookup by export type, and clearing by type. Removal overloads are keyed by area, by
 * employee with or without a site, by group and site, or by a whole record.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRosterExportManager
    {
        void Remove(DateTime weekending, Guid areaId);
        void Remove(DateTime weekending, Guid groupId, Guid siteId);
        void Set(RosterExport rosterExport);
        void Create(RosterExport rosterExport);
        void Remove(RosterExport rosterExport);
        void Remove(Guid employeeId, DateTime weekending, Guid groupId, Guid siteId);
        void Remove(Guid employeeId, DateTime weekending, Guid groupId);
        IEnumerable<RosterExport> RetrieveList(DateTime weekending, Guid groupId, Guid siteId, RosterExportType exportType);
        void Update(RosterExport rosterExport);
        void Clear(DateTime weekending, Guid groupId, RosterExportType exportType, Guid siteId);
    }
}
