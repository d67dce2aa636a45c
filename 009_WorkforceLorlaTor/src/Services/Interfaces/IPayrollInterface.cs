using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPayrollInterface
    {
        ///<summary>
        /// Generates payroll department codes
        /// </summary>
        /// <param name="areas">Areas</param>
        void GenerateAreaCodes(Area site, IEnumerable<Area> areas);
       
        /// <summary>
        /// Generates payroll employee codes
        /// </summary>               
        void GenerateEmployeeCodes(Guid groupId);
        
        /// <summary>
        /// Creates Payroll Summary.
        /// </summary>
        /// <param name="weekending">Weekending</param>
        /// <param name="groupId">Group Id</param>
        void CreatePayrollSummary(DateTime weekending, Guid groupId);

        /// <summary>
        /// Clears Payroll Summary
        /// </summary>
        /// <param name="weekending">Weekending</param>
        /// <param name="groupId">Group Id</param>
        void ClearPayrollSummary(DateTime weekending, Guid groupId);

        /// <summary>
        /// Clears Payroll Summary
        /// </summary>
        /// <param name="weekending">Weekending</param>
        /// <param name="groupId">Group Id</param>
        /// <param name="removeSummaryAndPayPeriod">Remove summary and payperiod?</param>
        void ClearPayrollSummary(DateTime weekending, Guid groupId, bool removeSummaryAndPayPeriod);       
                                                             
        /// <summary>
        /// Helper converting code to category ID
        /// </summary>               
        int CategoryId(int code);

        /// <summary>
        /// Reloads the Pay Revenue For a Site and Weekending.
        /// </summary>
        /// <param name="siteId">Id of site</param>
        /// <param name="weekending">Weekending date</param>
        void ReloadPayRevenue(Guid siteId, DateTime weekending);

        /// <summary>
        /// Gets the pay import manager.
        /// </summary>
        /// <value>The pay import manager.</value>
        IPayImportManager PayImportManager { get; }

        /// <summary>
        /// Get validator for payroll codes.
        /// </summary>
        /// <value>The validator.</value>
        IPayrollCodeValidator Validator { get; }

        /// <summary>
        /// Gets the identification.
        /// </summary>
        /// <value>The identification.</value>
        IPayrollIdentification Identification { get; }

        /// <summary>
        /// Gets the pay item manager.
        /// </summary>
        /// <value>The pay item manager.</value>
        IPayItemManager PayItemManager { get; }

        /// <summary>
        /// Gets the department code manager.
        /// </summary>
        /// <value>The department code manager.</value>
        IDepartmentCodeManager DepartmentCodeManager { get; }

        /// <summary>
        /// Gets the employee code manager.
        /// </summary>
        /// <value>The employee code manager.</value>
        IEmployeeCodeManager EmployeeCodeManager { get; }

        /// <summary>
        /// Gets the entitlement manager.
        /// </summary>
        /// <value>The entitlement manager.</value>
        IPayEntitlementManager EntitlementManager { get; }

        /// <summary>
        /// Gets the pay summary manager.
        /// </summary>
        /// <value>The pay summary manager.</value>
        IPaySummaryManager PaySummaryManager { get; }
            
        /// <summary>
        /// Gets the pay revenue manager.
        /// </summary>
        /// <value>The pay revenue manager.</value>
        IPayRevenueManager RevenueManager { get; }

        /// <summary>
        /// Gets the pay period manager.
        /// </summary>
        /// <value>The pay period manager.</value>
        IPayPeriodManager PayPeriodManager { get; }

        /// <summary>
        /// Gets the location code manager.
        /// </summary>
        /// <value>The location code manager.</value>
        ILocationCodeManager LocationCodeManager { get; }

        /// <summary>
        /// Gets the item code manager.
        /// </summary>
        /// <value>The code manager.</value>
        IItemCodeManager ItemCodeManager { get; }
    }
}
