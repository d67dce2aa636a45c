using System;
using System.Collections.ObjectModel;
using System.Data;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The payroll product's override entitlement codes, in table ifEntitlement, kept apart per
    /// product by ApplicationId.
    /// </summary>
    public class PayEntitlementDbManager : BaseDBManager, IPayEntitlementManager
    {
        public PayEntitlementDbManager()
        {
        }

        public PayEntitlementDbManager(string connectionString) : base(connectionString)
        {
        }

        public int ApplicationId { get; set; }

        /// <summary>
        /// Saves the entitlement: a new one (empty id) gets an id, an existing one its new code.
        /// </summary>
        public void Create(PayEntitlement entitlement)
        {
            string sql = "UPDATE ifEntitlement SET EntitlementCode=@EntitlementCode WHERE Id=@Id";
            if (entitlement.Id == Guid.Empty)
            {
                entitlement.Id = Guid.NewGuid().ToComb();
                sql = "INSERT INTO ifEntitlement (Id, EntitlementCode, ApplicationId) VALUES (@Id, @EntitlementCode, @ApplicationId)";
            }

            Execute(sql, entitlement.Id, entitlement.EntitlementCode);
        }

        public bool Exists(Guid id)
        {
            throw new NotSupportedException();
        }

        public void Remove(Guid id)
        {
            Execute("DELETE FROM ifEntitlement WHERE Id=@Id", id, null);
        }

        public PayEntitlement Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }

        public Collection<PayEntitlement> RetrieveList(Guid wageRateAwardId, int wageRateWorkTypeId)
        {
            throw new NotSupportedException();
        }

        public Collection<PayEntitlement> RetrieveOverrideList()
        {
            var list = new Collection<PayEntitlement>();
            using (var connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = "SELECT Id, EntitlementCode FROM ifEntitlement WHERE ApplicationId=@ApplicationId ORDER BY EntitlementCode";
                        command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(new OverridePayEntitlement { Id = reader.ValueAsUniqueIdentifier("Id"), EntitlementCode = reader.ValueAsString("EntitlementCode") });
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

        public string RetrieveCode(Guid awardId, int workTypeId, Guid overrideEntitlementid)
        {
            throw new NotSupportedException();
        }

        public Collection<PayEntitlement> RetrieveList()
        {
            throw new NotSupportedException();
        }

        private void Execute(string sql, Guid id, string entitlementCode)
        {
            this.Execute(sql, command =>
            {
                command.CreateParameter("@Id", DbType.Guid, id);
                command.CreateParameter("@EntitlementCode", DbType.String, entitlementCode);
                command.CreateParameter("@ApplicationId", DbType.Int32, ApplicationId);
            });
        }
    }
}
