using System;
using System.Collections.ObjectModel;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The payroll product's pay items. The payroll interface gives it the product's ApplicationId;
    /// nothing in the program reads pay item categories through it yet.
    /// </summary>
    public class PayItemDbManager : BaseDBManager, IPayItemManager
    {
        public PayItemDbManager()
        {
        }

        public PayItemDbManager(string connectionString) : base(connectionString)
        {
        }

        public int ApplicationId { get; set; }

        public PayItemCategory RetrieveCategory(int categoryId)
        {
            throw new NotSupportedException();
        }

        public PayItemCategory RetrieveCategory(PayItem item)
        {
            throw new NotSupportedException();
        }

        public Collection<PayItemCategory> RetrieveCategoryList()
        {
            throw new NotSupportedException();
        }
    }
}
