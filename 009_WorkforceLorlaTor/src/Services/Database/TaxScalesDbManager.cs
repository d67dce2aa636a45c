using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The tax scales in table TaxScale; the program only lists them (the one without a tax code is
    /// the employee import's default).
    /// </summary>
    public class TaxScalesDbManager : BaseDBManager, ITaxScalesManager
    {
        public static readonly string[] Columns = new string[] { "Id", "Description", "TaxCode" };

        public TaxScalesDbManager()
        {
        }

        public TaxScalesDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public static TaxScale ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new TaxScale
            {
                Id = DBUtilities.ValueAs(reader, mapping["Id"], Guid.Empty),
                Description = DBUtilities.ValueAs(reader, mapping["Description"], string.Empty),
                TaxCode = DBUtilities.ValueAs(reader, mapping["TaxCode"], string.Empty)
            };
        }

        public void Create(TaxScale taxScale)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public TaxScale Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }

        public Collection<TaxScale> RetrieveList()
        {
            DatabaseOrdinalMapping mapping = null;
            return new Collection<TaxScale>(this.ReadList("SELECT " + StringUtilities.ColumnSelectList(Columns) + " FROM TaxScale ORDER BY Description", null,
                reader => ReadCurrentRow(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, Columns)))));
        }
    }
}
