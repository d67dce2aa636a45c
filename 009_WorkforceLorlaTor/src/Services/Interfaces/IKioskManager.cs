/*
 * Declares kiosk records per site and group, their areas and configuration, as well as server
 * version, server UTC time and employee roster data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IKioskManager
    {
        string RetrieveServerVersion();
        DateTime RetrieveServerUTCTime();
        /// <summary>
        /// Takes an isScheduled flag along with the employee id and week-ending date.
        /// </summary>
        IEnumerable<RosterDetailSummary> RetrieveRosterSummary(Guid employeeId, DateTime weekending, bool isScheduled);
        IEnumerable<DateTime> RetrieveEmployeeRosterDates(Guid employeeId);
        void Create(Kiosk kiosk);
        /// <summary>
        /// Kiosks can be deleted by site and name or by id. Retrieve by name returns a sequence, so
        /// one name can match several kiosks.
        /// </summary>
        void Delete(Guid siteId, string name);
        void Delete(Guid id);
        Kiosk Retrieve(Guid id);
        IEnumerable<Kiosk> Retrieve(string name);
        Collection<Kiosk> RetrieveList(Guid siteId);
        Collection<Kiosk> RetrieveListByGroup(Guid groupId);
        void Update(Guid id, Kiosk kiosk);
        void DeleteKioskAreas(Guid kioskId);
        void DeleteKioskArea(Guid kioskId, Guid areaId);
        void AddKioskArea(Guid kioskId, Guid areaId);
        /// <summary>
        /// Takes an IConfiguration with a configuration name and group id.
        /// RetrieveKioskConfiguration returns an IConfiguration for one kiosk.
        /// </summary>
        void ConfigureKiosk(IConfiguration config, string configurationName, Guid groupId);
        IConfiguration RetrieveKioskConfiguration(Kiosk kiosk);
        int KioskCount(Guid groupId);
    }
}
