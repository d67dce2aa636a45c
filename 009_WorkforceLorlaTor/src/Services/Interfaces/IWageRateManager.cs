/*
 * Maintains wage rates and their wage classifications: create, update, remove, retrieve and list
 * each. Wage rates can be filtered by work type, alone or with a wage award. It also reports
 * per-Guid employee counts, checks descriptions and base rates, and resolves wage rate detail ids.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IWageRateManager
    {
        bool IsBaseWageRate(WageRate wageRate);
        bool IsDescriptionUsed(string description);

        void CreateClassification(WageClassification wageClassification);
        void UpdateClassification(Guid id, WageClassification wageClassification);

        void            Create(WageRate wageRate);
        void            Remove(Guid id);
        void            RemoveWageClassification(Guid id);

        WageRate        Retrieve(Guid id);
        Collection<WageRate> RetrieveList();

        void            Update(Guid id, WageRate wageRate);
        /// <summary>
        /// A classification is found either by its own Guid or by a wage rate id plus an int
        /// category. GetNextCategoryForClassification supplies the next category number for a wage
        /// rate.
        /// </summary>
        WageClassification RetrieveWageClassification(Guid wageRateId, int categoryId);
        WageClassification RetrieveWageClassification(Guid id);
        Collection<WageClassification> RetrieveWageClassificationList();
        Collection<WageRate> RetrieveList(WorkType workType);
        Collection<WageRate> RetrieveList(WorkType workType, WageAward wageAward);
        Collection<WageClassification> RetrieveWageClassificationList(Guid wageRateId);
        Dictionary<Guid, int>  RetrieveEmployeeCounts();
        Dictionary<Guid, int> RetrieveEmployeeCountsForWageClassification();
        /// <summary>
        /// There are two ways to find a wage rate detail id: by employee type id and a decimal
        /// amount, or by payroll code.
        /// </summary>
        Guid RetrieveWageRateDetailId(Guid employeeTypeId, decimal amount);
        Guid RetrieveWageRateDetailId(string payrollCode);
        bool WageRateExists(Guid id);
        int GetNextCategoryForClassification(Guid wageRateId);
    }
}
