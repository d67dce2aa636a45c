using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Employees in table Employee. So far the record reader that other managers use when they join
    /// Employee, and the employees without a payroll product's code; the other manager methods come
    /// with the screens that use them.
    /// </summary>
    public class EmployeeDbManager : BaseDBManager, IEmployeeManager
    {
        public static readonly string[] Columns = new string[] { "Id", "GroupId", "PayrollCode",
            "FirstName", "LastName", "GivenName", "DefaultAreaId", "CalendarId" };

        public EmployeeDbManager()
        {
        }

        public EmployeeDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads the Employee columns selected with ColumnSelectList(prefix, Columns).
        /// </summary>
        public static Employee ReadCurrentDBEmployee(string prefix, DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            return new Employee
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "Id"),
                GroupId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "GroupId"),
                PayrollCode = DBUtilities.ValueAsString(reader, prefix + "PayrollCode"),
                FirstName = DBUtilities.ValueAsString(reader, prefix + "FirstName"),
                LastName = DBUtilities.ValueAsString(reader, prefix + "LastName"),
                GivenName = DBUtilities.ValueAsString(reader, prefix + "GivenName"),
                DefaultArea = new Area(DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "DefaultAreaId")),
                CalendarId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "CalendarId")
            };
        }

        public bool AutoReadEmployeeCards { get; set; }

        /// <summary>
        /// The group's employees that have no code in the payroll product (applicationId), each with
        /// the site of the default area.
        /// </summary>
        public IEnumerable<Employee> RetrieveWithoutEmployeeCode(Guid groupId, int applicationId)
        {
            var list = new List<Employee>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = "SELECT " + StringUtilities.ColumnSelectList("emp", Columns) + @", a.SiteId AS DefaultAreaSiteId
                                            FROM Employee emp
                                            LEFT JOIN Area a ON a.Id = emp.DefaultAreaId
                                            WHERE emp.GroupId=@GroupId
                                            AND emp.Id NOT IN (SELECT EmployeeId FROM ifEmployee WHERE ApplicationId=@ApplicationId)";
                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        command.CreateParameter("@ApplicationId", DbType.Int32, applicationId);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Employee employee = ReadCurrentDBEmployee("emp", reader);
                                employee.DefaultArea.SiteId = reader.ValueAsUniqueIdentifier("DefaultAreaSiteId");
                                list.Add(employee);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return list;
        }

        public IEnumerable<Guid> RetrieveListByEmployeeType(Guid groupId, Guid employeeTypeId)
        {
            throw new NotSupportedException();
        }

        public decimal RetrieveLeavePlannedHours(Employee employee, DayType dayType, DateTime upToDate)
        {
            throw new NotSupportedException();
        }

        public decimal RetrieveLeavePlannedHours(Employee employee, DayType dayType)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeLeaveBalanceAuditLog> RetrieveLeaveBalanceHistory(EmployeeLeaveBalance balance, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public void AdjustEmployeeLeaveBalance(EmployeeLeaveBalance balance, SecurityUser user, decimal adjustmentAmount, string reason)
        {
            throw new NotSupportedException();
        }

        public EmployeeLeaveBalance RetrieveLeaveBalance(Employee employee, DayType dayType)
        {
            throw new NotSupportedException();
        }

        public void AddEntitlement(Guid employeeId, EmployeeLeaveEntitlement entitlement)
        {
            throw new NotSupportedException();
        }

        public void RemoveEntitlement(Guid id)
        {
            throw new NotSupportedException();
        }

        public EmployeeLeaveBalance RetrieveLeaveBalance(Guid employeeId, int dayTypeId)
        {
            throw new NotSupportedException();
        }

        public void InitialiseLeaveBalance(Employee employee, EmployeeLeaveBalance balance)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeLeaveBalance> RetrieveLeaveBalances(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<ICode> RetrieveDuties(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType)
        {
            throw new NotSupportedException();
        }

        public EmployeeCard RetrieveEmployeeCard(Guid groupId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<string> RetrieveAvailableCardRange(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeCard> RetrieveCards(Guid groupId, Guid userId)
        {
            throw new NotSupportedException();
        }

        public Employee RetrieveBySecurityUser(Guid userId)
        {
            throw new NotSupportedException();
        }

        public string NextAvailableEmployeeCard(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public void IntegrateWithPointOfSale(Guid employeeId, Guid userId, bool isIntegrated)
        {
            throw new NotSupportedException();
        }

        public int RetrieveActiveEmployeeCount(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public void ChangeEmployeeTypeClassification(Guid employeeId, EmployeeTypeClassification originalClassification, EmployeeTypeClassification newClassification)
        {
            throw new NotSupportedException();
        }

        public void UpdateNonCompletedRostersToNewClassification(Guid employeeId, EmployeeTypeClassification originalClassification, EmployeeTypeClassification newClassification)
        {
            throw new NotSupportedException();
        }

        public void SetDefaultClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }

        public bool HasClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }

        public EmployeeTypeClassification RetrieveDefaultClassification(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public EmployeeTypeClassification RetrieveClassification(Guid employeeId, Guid employeeTypeId, Guid classificationId)
        {
            throw new NotSupportedException();
        }

        public EmployeeTypeClassification RetrieveClassification(Guid rosterDetailId, CostType costType)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications()
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications(Guid employeeId, int atAge)
        {
            throw new NotSupportedException();
        }

        public void AddEmployeeArea(Guid employeeId, Guid areaId)
        {
            throw new NotSupportedException();
        }

        public void AddEmployeeCard(Guid employeeId, Guid groupId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeArea(Guid employeeId, Guid areaId)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeAreas(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeCard(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeCard(Guid employeeId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public bool EmployeeCardExists(Guid employeeId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        public bool EmployeeCardExists(string cardNumber, Guid groupId)
        {
            throw new NotSupportedException();
        }

        public Collection<string> RetrieveEmployeeCards(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Area> RetrieveEmployeeAreas(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Area> RetrieveEmployeeAreasIgnoreLimitFlag(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public EmployeeAreaLookupDictionary RetrieveEmployeeAreaLookup(Guid groupId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public EmployeeAreaLookupDictionary RetrieveCurrentEmployeesAreaLookup(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public Employee Retrieve(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public Employee Retrieve(string cardNumber, Guid groupId)
        {
            throw new NotSupportedException();
        }

        public Employee Retrieve(string cardNumber)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, DateTime terminatedAfter)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, Guid userId, DateTime terminatedAfter)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveListBySiteId(Guid siteId, Guid groupId, Guid userId, DateTime terminatedAfter)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, Guid userId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid userId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid siteId, Guid userId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public Collection<Employee> RetrieveActiveEmployeeList(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public void Update(Guid id, Employee employee)
        {
            throw new NotSupportedException();
        }

        public void Create(Employee employee)
        {
            throw new NotSupportedException();
        }

        public void AddEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }

        public void RemoveEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }

        public void UpdateEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            throw new NotSupportedException();
        }
    }
}
