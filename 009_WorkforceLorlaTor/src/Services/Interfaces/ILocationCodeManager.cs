/*
 * Declares a mapping between area Guids and location codes, labels and location Guids under a
 * settable ApplicationId. Create, Update, UpdateLabel and Persist each return a Guid, and
 * RetrieveAll returns a Guid-to-string dictionary.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ILocationCodeManager
    {
        int ApplicationId { get; set; }
        Guid Persist(Guid areaId, string code, string label);
        bool Exists(Guid areaId);
        Guid Create(Guid areaId, string code, string label);
        Guid UpdateLabel(Guid areaId, string label);
        Guid Update(Guid areaId, string code, string label);
        Dictionary<Guid, string> RetrieveAll();
        Guid LocationId(Guid areaId);
        /// <summary>
        /// LocationId is overloaded by key type, taking either an area Guid or a string code.
        /// </summary>
        Guid LocationId(string code);
        string LocationLabel(Guid areaId);
        string LocationCode(Guid areaId);
        Guid AreaId(string code);
    }
}
