using System;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The payroll product's department codes of the areas at its locations, in table ifDepartment,
    /// kept apart per product by ApplicationId. An area without a code gives DepartmentCode.EmptyCode.
    /// </summary>
    public class DepartmentCodeDbManager : BaseDBManager, IDepartmentCodeManager
    {
        private const string SelectColumns = "SELECT Id, LocationId, AreaId, Code, Label FROM ifDepartment ";

        public DepartmentCodeDbManager()
        {
        }

        public DepartmentCodeDbManager(string connectionString) : base(connectionString)
        {
        }

        public int ApplicationId { get; set; }

        public static DepartmentCode ReadCurrentRow(DbDataReader reader)
        {
            return new DepartmentCode
            {
                Id = reader.ValueAsUniqueIdentifier("Id"),
                LocationId = reader.ValueAsUniqueIdentifier("LocationId"),
                AreaId = reader.ValueAsUniqueIdentifier("AreaId"),
                Code = reader.ValueAsString("Code"),
                Label = reader.ValueAsString("Label")
            };
        }

        /// <summary>
        /// Removes the codes of areas that no longer exist.
        /// </summary>
        public void RemoveOrphaned()
        {
            Execute("DELETE FROM ifDepartment WHERE ApplicationId=@ApplicationId AND AreaId NOT IN (SELECT Id FROM Area)", null);
        }

        public bool Exists(Guid locationId, Guid areaId)
        {
            return Retrieve("WHERE LocationId=@LocationId AND AreaId=@AreaId", locationId, areaId, null) != null;
        }

        public bool Exists(Guid locationId, string departmentName)
        {
            return Retrieve(locationId, departmentName) != null;
        }

        /// <summary>
        /// Gives the area the code at the location: its code is changed, or the area gets one.
        /// </summary>
        public void UpdateDepartmentCode(Area area, Guid locationId, string newDepartmentCode)
        {
            var code = new DepartmentCode { AreaId = area.Id, LocationId = locationId, Code = newDepartmentCode, Label = area.Description };
            if (Execute("UPDATE ifDepartment SET LocationId=@LocationId, Code=@Code WHERE AreaId=@AreaId AND ApplicationId=@ApplicationId", code) == 0)
            {
                Create(code);
            }
        }

        public void UpdateLabel(Guid areaId, Guid locationId, string newLabel)
        {
            Execute("UPDATE ifDepartment SET Label=@Label WHERE AreaId=@AreaId AND LocationId=@LocationId AND ApplicationId=@ApplicationId",
                    new DepartmentCode { AreaId = areaId, LocationId = locationId, Label = newLabel });
        }

        public string Label(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public DepartmentCode Retrieve(Guid locationId, string code)
        {
            return Retrieve("WHERE LocationId=@LocationId AND Code=@Code", locationId, Guid.Empty, code);
        }

        public DepartmentCode Retrieve(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public DepartmentCode DepartmentCode(Guid areaId)
        {
            return Retrieve("WHERE AreaId=@AreaId", Guid.Empty, areaId, null) ?? Core.DepartmentCode.EmptyCode;
        }

        public void Create(DepartmentCode code)
        {
            if (code.Id == Guid.Empty)
                code.Id = Guid.NewGuid().ToComb();

            Execute(@"INSERT INTO ifDepartment (Id, LocationId, AreaId, Code, Label, ApplicationId)
                      VALUES (@Id, @LocationId, @AreaId, @Code, @Label, @ApplicationId)", code);
        }

        public void Update(Guid departmentId, DepartmentCode code)
        {
            throw new NotSupportedException();
        }

        public void Remove(Guid departmentId)
        {
            throw new NotSupportedException();
        }

        private int Execute(string sql, DepartmentCode code)
        {
            code = code ?? new DepartmentCode();
            return this.Execute(sql, command =>
            {
                command.CreateParameter("@Id", DbType.Guid, code.Id);
                command.CreateParameter("@LocationId", DbType.Guid, code.LocationId);
                command.CreateParameter("@AreaId", DbType.Guid, code.AreaId);
                command.CreateParameter("@Code", DbType.String, code.Code);
                command.CreateParameter("@Label", DbType.String, code.Label);
                command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId);
            });
        }

        private DepartmentCode Retrieve(string where, Guid locationId, Guid areaId, string code)
        {
            return this.ReadFirst(SelectColumns + where + " AND ApplicationId=@ApplicationId", command =>
            {
                command.CreateParameter("@LocationId", DbType.Guid, locationId);
                command.CreateParameter("@AreaId", DbType.Guid, areaId);
                command.CreateParameter("@Code", DbType.String, code);
                command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId);
            }, ReadCurrentRow);
        }
    }
}
