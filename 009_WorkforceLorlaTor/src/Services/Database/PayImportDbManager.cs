using System;
using System.Data;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The pay import data of the pay periods, in table ifIPayImport (GenericPayrollImporter deletes
    /// it). Its department and item ids are the product's own department and item codes, so a
    /// product's lines stay apart from another's without ApplicationId.
    /// </summary>
    public class PayImportDbManager : BaseDBManager, IPayImportManager
    {
        public PayImportDbManager()
        {
        }

        public PayImportDbManager(string connectionString) : base(connectionString)
        {
        }

        public int ApplicationId { get; set; }

        public void Create(PayImport record)
        {
            this.Execute(
                            @"INSERT INTO ifIPayImport (PayPeriodId, EmployeeId, DepartmentId, ItemId, ItemCode, JobNumber, PayDate, Hours, Amount)
                                            VALUES (@PayPeriodId, @EmployeeId, @DepartmentId, @ItemId, @ItemCode, @JobNumber, @PayDate, @Hours, @Amount)", command =>
            {
                command.CreateParameter("@PayPeriodId", DbType.Guid, record.PayPeriodId);
                command.CreateParameter("@EmployeeId", DbType.Guid, record.EmployeeId.NullIfDefault());
                command.CreateParameter("@DepartmentId", DbType.Guid, record.DepartmentId.NullIfDefault());
                command.CreateParameter("@ItemId", DbType.Guid, record.ItemId.NullIfDefault());
                command.CreateParameter("@ItemCode", DbType.String, record.ItemCode);
                command.CreateParameter("@JobNumber", DbType.String, record.JobNumber);
                command.CreateParameter("@PayDate", DbType.DateTime, record.PayDate.NullIfDefault());
                command.CreateParameter("@Hours", DbType.Decimal, record.Hours);
                command.CreateParameter("@Amount", DbType.Decimal, record.Amount);
            });
        }
    }
}
