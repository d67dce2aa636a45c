using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The codes (duties, states, super funds, ...) in table Code, each in the code list of table
    /// CodesMaster named by its CodesMasterID, in the order of Sequence. A code that a user adds is
    /// IsStatic, as the adjustment reasons are: those are the ones a user may delete.
    /// </summary>
    public class CodeDbManager : BaseDBManager, ICodeManager
    {
        public static readonly string[] Columns = new string[] { "Id", "Description", "IsStatic", "IsNoLongerUsed" };

        public CodeDbManager()
        {
        }

        public CodeDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads a code (or a code list) selected with ColumnSelectList(prefix, Columns).
        /// </summary>
        public static BaseCode ReadCurrentRow(string prefix, DbDataReader reader)
        {
            return new BaseCode
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "Id"),
                Description = DBUtilities.ValueAsString(reader, prefix + "Description"),
                IsStatic = DBUtilities.ValueAsBoolean(reader, prefix + "IsStatic"),
                IsNoLongerUsed = DBUtilities.ValueAsBoolean(reader, prefix + "IsNoLongerUsed")
            };
        }

        private Collection<ICode> Select(string sql, Action<DbCommand> parameters)
        {
            return new Collection<ICode>(this.ReadList<ICode>(sql, parameters, reader => ReadCurrentRow("c", reader)));
        }

        public Collection<ICode> RetrieveList(Guid masterId)
        {
            return Select("SELECT " + StringUtilities.ColumnSelectList("c", Columns) + " FROM Code c WHERE c.CodesMasterID=@MasterId ORDER BY c.Sequence",
                cmd => DBUtilities.CreateParameter(cmd, "@MasterId", DbType.Guid, masterId));
        }

        public Collection<ICode> RetrieveActiveList(Guid masterId)
        {
            return Select("SELECT " + StringUtilities.ColumnSelectList("c", Columns) + " FROM Code c WHERE c.CodesMasterID=@MasterId AND c.IsNoLongerUsed=0 ORDER BY c.Sequence",
                cmd => DBUtilities.CreateParameter(cmd, "@MasterId", DbType.Guid, masterId));
        }

        /// <summary>
        /// The codes of the code list with the description (for example "Super Funds").
        /// </summary>
        public IEnumerable<ICode> RetrieveList(string masterCodeDescription)
        {
            return Select("SELECT " + StringUtilities.ColumnSelectList("c", Columns) + @" FROM Code c
                            INNER JOIN CodesMaster ON CodesMaster.Id = c.CodesMasterID
                            WHERE CodesMaster.Description=@Description ORDER BY c.Sequence",
                cmd => DBUtilities.CreateParameter(cmd, "@Description", DbType.String, masterCodeDescription));
        }

        /// <summary>
        /// The code lists themselves, static or not.
        /// </summary>
        public Collection<ICode> RetrieveMasterList(bool isStatic)
        {
            return Select("SELECT c.Id AS cId, c.Description AS cDescription, c.IsStatic AS cIsStatic, 0 AS cIsNoLongerUsed FROM CodesMaster c WHERE c.IsStatic=@IsStatic ORDER BY c.Description",
                cmd => DBUtilities.CreateParameter(cmd, "@IsStatic", DbType.Boolean, isStatic));
        }

        public void Insert(Guid masterId, ICode code, int sequence)
        {
            code.Id = Guid.NewGuid().ToComb();
            code.IsStatic = true;
            this.Execute(@"INSERT INTO Code (Id, CodesMasterID, Description, Sequence, IsStatic, IsNoLongerUsed, UpdateNumber)
                        VALUES (@Id, @MasterId, @Description, @Sequence, 1, @IsNoLongerUsed, 0)",
                cmd =>
                {
                    DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, code.Id);
                    DBUtilities.CreateParameter(cmd, "@MasterId", DbType.Guid, masterId);
                    DBUtilities.CreateParameter(cmd, "@Description", DbType.String, code.Description);
                    DBUtilities.CreateParameter(cmd, "@Sequence", DbType.Int32, sequence);
                    DBUtilities.CreateParameter(cmd, "@IsNoLongerUsed", DbType.Boolean, code.IsNoLongerUsed);
                });
        }

        public void Update(Guid masterId, ICode code, int sequence)
        {
            this.Execute(@"UPDATE Code SET CodesMasterID=@MasterId, Description=@Description, Sequence=@Sequence,
                        IsNoLongerUsed=@IsNoLongerUsed, UpdateNumber=UpdateNumber+1 WHERE Id=@Id",
                cmd =>
                {
                    DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, code.Id);
                    DBUtilities.CreateParameter(cmd, "@MasterId", DbType.Guid, masterId);
                    DBUtilities.CreateParameter(cmd, "@Description", DbType.String, code.Description);
                    DBUtilities.CreateParameter(cmd, "@Sequence", DbType.Int32, sequence);
                    DBUtilities.CreateParameter(cmd, "@IsNoLongerUsed", DbType.Boolean, code.IsNoLongerUsed);
                });
        }

        public void Delete(Guid id)
        {
            this.Execute("DELETE FROM Code WHERE Id=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id));
        }

        /// <summary>
        /// Whether a shift (as its duty), an adjustment (as its reason) or an employee's default
        /// classification (as its duty) names the code.
        /// </summary>
        public bool IsLinked(Guid id)
        {
            return Convert.ToInt32(this.Scalar(@"SELECT (SELECT COUNT(*) FROM RosterDetail WHERE SchedDutyCodeId=@Id OR ActualDutyCodeId=@Id)
                                                 + (SELECT COUNT(*) FROM AuditTAAdjustments WHERE AdjustReasonId=@Id)
                                                 + (SELECT COUNT(*) FROM EmployeeClassificationDefault WHERE ReferenceId=@Id)",
                cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id)), CultureInfo.InvariantCulture) != 0;
        }
    }
}
