using System;
using System.Collections.Generic;
using System.Data;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The payroll product's location codes of the sites, in table ifLocation, kept apart per product
    /// by ApplicationId. A site without a code gives an empty code, label and id.
    /// </summary>
    public class LocationCodeDbManager : BaseDBManager, ILocationCodeManager
    {
        public LocationCodeDbManager()
        {
        }

        public LocationCodeDbManager(string connectionString) : base(connectionString)
        {
        }

        public int ApplicationId { get; set; }

        public Guid Persist(Guid areaId, string code, string label)
        {
            if (Exists(areaId))
                return Update(areaId, code, label);

            return Create(areaId, code, label);
        }

        public bool Exists(Guid areaId)
        {
            return LocationId(areaId) != Guid.Empty;
        }

        public Guid Create(Guid areaId, string code, string label)
        {
            Guid id = Guid.NewGuid().ToComb();
            Execute(@"INSERT INTO ifLocation (Id, AreaId, Code, Label, ApplicationId) VALUES (@Id, @AreaId, @Code, @Label, @ApplicationId)",
                    id, areaId, code, label);
            return id;
        }

        public Guid UpdateLabel(Guid areaId, string label)
        {
            Execute("UPDATE ifLocation SET Label=@Label WHERE AreaId=@AreaId AND ApplicationId=@ApplicationId", Guid.Empty, areaId, null, label);
            return LocationId(areaId);
        }

        public Guid Update(Guid areaId, string code, string label)
        {
            Execute("UPDATE ifLocation SET Code=@Code, Label=@Label WHERE AreaId=@AreaId AND ApplicationId=@ApplicationId", Guid.Empty, areaId, code, label);
            return LocationId(areaId);
        }

        /// <summary>
        /// The location code of each coded site, by the site's id.
        /// </summary>
        public Dictionary<Guid, string> RetrieveAll()
        {
            var codes = new Dictionary<Guid, string>();
            foreach (KeyValuePair<Guid, string> code in this.ReadList("SELECT AreaId, Code FROM ifLocation WHERE ApplicationId=@ApplicationId",
                command => command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId),
                reader => new KeyValuePair<Guid, string>(reader.ValueAsUniqueIdentifier("AreaId"), reader.ValueAsString("Code"))))
            {
                codes[code.Key] = code.Value;
            }

            return codes;
        }

        public Guid LocationId(Guid areaId)
        {
            return (Guid)Read("Id", "AreaId", DbType.Guid, areaId, Guid.Empty);
        }

        public Guid LocationId(string code)
        {
            return (Guid)Read("Id", "Code", DbType.String, code, Guid.Empty);
        }

        public string LocationLabel(Guid areaId)
        {
            return (string)Read("Label", "AreaId", DbType.Guid, areaId, string.Empty);
        }

        public string LocationCode(Guid areaId)
        {
            return (string)Read("Code", "AreaId", DbType.Guid, areaId, string.Empty);
        }

        public Guid AreaId(string code)
        {
            return (Guid)Read("AreaId", "Code", DbType.String, code, Guid.Empty);
        }

        private void Execute(string sql, Guid id, Guid areaId, string code, string label)
        {
            this.Execute(sql, command =>
            {
                command.CreateParameter("@Id", DbType.Guid, id);
                command.CreateParameter("@AreaId", DbType.Guid, areaId);
                command.CreateParameter("@Code", DbType.String, code);
                command.CreateParameter("@Label", DbType.String, label);
                command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId);
            });
        }

        /// <summary>
        /// One column of the product's location found by its site (AreaId) or its code (Code).
        /// </summary>
        private object Read(string column, string keyColumn, DbType type, object key, object defaultValue)
        {
            return this.ReadFirst("SELECT " + column + " FROM ifLocation WHERE " + keyColumn + "=@Key AND ApplicationId=@ApplicationId", command =>
            {
                command.CreateParameter("@Key", type, key);
                command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId);
            }, reader => reader.IsDBNull(0) ? null : defaultValue is Guid ? (object)reader.ValueAsUniqueIdentifier(column) : reader.ValueAsString(column)) ?? defaultValue;
        }
    }
}
