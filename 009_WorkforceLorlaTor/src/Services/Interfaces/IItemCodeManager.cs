/*
 * Declares ItemCode records and their links to a combination of wage rate, wage classification,
 * penalty, day type and int sub-target id, scoped by a settable ApplicationId.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IItemCodeManager
    {
        int ApplicationId { get; set; }
        bool IsLinked(ItemCode itemCode);
        /// <summary>
        /// The same five-part key is used to read the linked code string, to create a link and to
        /// test existence.
        /// </summary>
        string RetrieveCode(WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId);
        void LinkCode(ItemCode itemCode, WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId);
        /// <summary>
        /// ResetLinks works either on all links or on the links of one item code.
        /// </summary>
        void ResetLinks();
        void ResetLinks(ItemCode itemCode);
        bool Exists(WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId);
        void Create(ItemCode itemCode);
        void Delete(Guid id);
        IEnumerable<ItemCode> RetrieveList();
        ItemCode Retrieve(string code);
        ItemCode Retrieve(Guid id);
        void Update(Guid id, ItemCode itemCode);
        bool Exists(ItemCode itemCode);
    }
}
