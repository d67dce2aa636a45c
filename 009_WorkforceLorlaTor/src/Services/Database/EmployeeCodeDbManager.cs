using System;
using System.Collections.Generic;
using System.Data;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The codes that the payroll product knows the employees by, in table ifEmployee, kept apart per
    /// product by ApplicationId. A code of the product's own that no employee has yet (as its pay
    /// import finds them) is kept with an empty employee id.
    /// </summary>
    public class EmployeeCodeDbManager : BaseDBManager, IEmployeeCodeManager
    {
        public EmployeeCodeDbManager()
        {
        }

        public EmployeeCodeDbManager(string connectionString) : base(connectionString)
        {
        }

        public int ApplicationId { get; set; }

        /// <summary>
        /// Removes the codes of employees that no longer exist.
        /// </summary>
        public void RemoveOrphaned()
        {
            Execute(@"DELETE FROM ifEmployee WHERE ApplicationId=@ApplicationId AND EmployeeId<>@EmptyId
                      AND EmployeeId NOT IN (SELECT Id FROM Employee)", Guid.Empty, null);
        }

        /// <summary>
        /// The id of the code's own record.
        /// </summary>
        public Guid ifEmployeeId(string employeeCode)
        {
            return (Guid)Read("Id", "Code", DbType.String, employeeCode, Guid.Empty);
        }

        public string EmployeeCode(Guid employeeId)
        {
            return (string)Read("Code", "EmployeeId", DbType.Guid, employeeId, string.Empty);
        }

        public Guid EmployeeId(string employeeCode)
        {
            return (Guid)Read("EmployeeId", "Code", DbType.String, employeeCode, Guid.Empty);
        }

        public bool Exists(Guid employeeId)
        {
            return Read("Id", "EmployeeId", DbType.Guid, employeeId, null) != null;
        }

        public bool Exists(string code)
        {
            return Read("Id", "Code", DbType.String, code, null) != null;
        }

        public void Remove(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void Remove(string code)
        {
            Execute("DELETE FROM ifEmployee WHERE Code=@Code AND ApplicationId=@ApplicationId", Guid.Empty, code);
        }

        /// <summary>
        /// Gives the employee the code: the employee's code is changed, or the employee gets one.
        /// </summary>
        public void UpdateCode(Guid employeeId, string newCode)
        {
            if (Execute("UPDATE ifEmployee SET Code=@Code WHERE EmployeeId=@EmployeeId AND ApplicationId=@ApplicationId", employeeId, newCode) == 0)
            {
                Create(employeeId, newCode);
            }
        }

        public void Create(Guid employeeId, string code)
        {
            Execute("INSERT INTO ifEmployee (Id, EmployeeId, Code, ApplicationId) VALUES (@Id, @EmployeeId, @Code, @ApplicationId)", employeeId, code);
        }

        /// <summary>
        /// Sets each employee's payroll code to the employee's code in the product (empty for none).
        /// </summary>
        public void AssignCurrentEmployeeCodes(IEnumerable<Employee> employees)
        {
            var codes = new Dictionary<Guid, string>();
            foreach (KeyValuePair<Guid, string> code in this.ReadList("SELECT EmployeeId, Code FROM ifEmployee WHERE ApplicationId=@ApplicationId",
                command => command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId),
                reader => new KeyValuePair<Guid, string>(reader.ValueAsUniqueIdentifier("EmployeeId"), reader.ValueAsString("Code"))))
            {
                codes[code.Key] = code.Value;
            }

            foreach (Employee employee in employees)
            {
                string code;
                employee.PayrollCode = codes.TryGetValue(employee.Id, out code) ? code : string.Empty;
            }
        }

        private int Execute(string sql, Guid employeeId, string code)
        {
            return this.Execute(sql, command =>
            {
                command.CreateParameter("@Id", DbType.Guid, Guid.NewGuid().ToComb());
                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                command.CreateParameter("@EmptyId", DbType.Guid, Guid.Empty);
                command.CreateParameter("@Code", DbType.String, code);
                command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId);
            });
        }

        /// <summary>
        /// One column of the product's code found by its employee (EmployeeId) or the code itself (Code).
        /// </summary>
        private object Read(string column, string keyColumn, DbType type, object key, object defaultValue)
        {
            return this.ReadFirst("SELECT " + column + " FROM ifEmployee WHERE " + keyColumn + "=@Key AND ApplicationId=@ApplicationId", command =>
            {
                command.CreateParameter("@Key", type, key);
                command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId);
            }, reader => reader.IsDBNull(0) ? null : column == "Code" ? (object)reader.ValueAsString(column) : reader.ValueAsUniqueIdentifier(column)) ?? defaultValue;
        }
    }
}
