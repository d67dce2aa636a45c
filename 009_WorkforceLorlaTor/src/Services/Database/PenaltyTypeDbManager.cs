using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Penalty types in table PenaltyType, with the record reader that the payroll preprocessor uses
    /// when it joins PenaltyType. The program only lists them (the penalty editor's choice of type).
    /// </summary>
    public class PenaltyTypeDbManager : BaseDBManager, IPenaltyTypeManager
    {
        public static readonly string[] PenaltyTypeColumns = new string[] { "Id", "Description", "Comments",
            "Classification", "SubTargetCount" };

        public PenaltyTypeDbManager()
        {
        }

        public PenaltyTypeDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads the PenaltyType columns selected with ColumnSelectList(prefix, PenaltyTypeColumns).
        /// </summary>
        public static PenaltyType RetrievePenaltyType(string prefix, DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            return new PenaltyType
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "Id"),
                Description = DBUtilities.ValueAsString(reader, prefix + "Description"),
                Comments = DBUtilities.ValueAsString(reader, prefix + "Comments"),
                Classification = reader.ValueAs(reader.GetOrdinal(prefix + "Classification"), PenaltyClassification.None),
                SubTargetCount = DBUtilities.ValueAsInt(reader, prefix + "SubTargetCount")
            };
        }

        public void Create(PenaltyType penaltyType)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public PenaltyType Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }

        public Collection<PenaltyType> RetrieveList()
        {
            return new Collection<PenaltyType>(this.ReadList("SELECT " + "pt".ColumnSelectList(PenaltyTypeColumns) + " FROM PenaltyType pt ORDER BY pt.Description", null,
                reader => RetrievePenaltyType("pt", reader)));
        }

        public void Update(Guid id, PenaltyType penaltyType)
        {
            throw new NotSupportedException();
        }
    }
}
