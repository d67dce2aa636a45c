using System.Collections.Generic;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The categories of item codes in table PayItemCategory, numbered as ItemCodeCategory.
    /// </summary>
    public class PayItemCategoryDbManager : BaseDBManager, IPayItemCategoryManager
    {
        public static readonly string[] Columns = new string[] { "Id", "Description", "IsProductiveHours" };

        public PayItemCategoryDbManager()
        {
        }

        public PayItemCategoryDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public static PayItemCategory ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new PayItemCategory
            {
                Id = DBUtilities.ValueAs(reader, mapping["Id"], 0),
                Description = DBUtilities.ValueAs(reader, mapping["Description"], string.Empty),
                IsProductiveHours = DBUtilities.ValueAs(reader, mapping["IsProductiveHours"], false)
            };
        }

        public IEnumerable<PayItemCategory> RetrieveList()
        {
            DatabaseOrdinalMapping mapping = null;
            return this.ReadList("SELECT " + StringUtilities.ColumnSelectList(Columns) + " FROM PayItemCategory ORDER BY Id", null,
                reader => ReadCurrentRow(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, Columns))));
        }
    }
}
