/*
 * Stores item codes and the links that attach an item code to a key made of a wage rate, a
 * classification, a penalty, a day type and a sub-target id. Most queries filter by, or write, the
 * ApplicationId property, so it should be set before any call. Each method opens its own
 * connection from the base class, runs one parameterised command and closes the connection in a
 * finally block, so no connection or reader is shared between calls. LinkCode ties the link
 * methods together: an empty item code id deletes the link for a key, and otherwise Exists chooses
 * between UPDATE and INSERT. Delete removes an item code's links and then its row inside one
 * transaction scope, and ReadCurrentRow turns a result row into an ItemCode for every Retrieve
 * method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core.Extensions;
using log4net;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Implements IItemCodeManager on top of BaseDBManager, which supplies GetConnection for every
    /// method here.
    /// </summary>
    public class ItemCodeDbManager : BaseDBManager, IItemCodeManager
    {
        #region Constructors

        public ItemCodeDbManager()
        {
            log.Debug("ItemCodeDbManager constructor");
        }

        /// <summary>
        /// Forwards the connection string to BaseDBManager; apart from the log message it does the
        /// same as the parameterless constructor.
        /// </summary>
        public ItemCodeDbManager(string connectionString) : base(connectionString)
        {
            log.Debug("ItemCodeDbManager constructor with connection string");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to 0 until set; the link SQL and most ItemCode SQL include it, so rows written
        /// under one id are not seen through another.
        /// </summary>
        private int applicationId;

        public int ApplicationId
        {
            get { return applicationId; }
            set { applicationId = value; }
        }
        #endregion

        #region Table Structure

        // Columns used to replace * with explicit fields
        public static readonly string[] Columns =
            { "Id", "ItemCode", "CategoryId", "IsDeduction", "IsAfterTax", "IsSuperGuarantee", 
            "ItemId", "ExportToXero" };

        #endregion

        #region Log

        /// <summary>
        /// One logger is shared by all instances; here it only records constructor calls.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ItemCodeDbManager));

        #endregion

        #region Static Methods
        /// <summary>
        /// Read a record from the database
        /// </summary>
        /// <param name="tablePrefix">Prefix of the columns to read from</param>
        /// <param name="reader">Database reader</param>
        /// <returns>The item code read from the current row.</returns>
        public static ItemCode ReadCurrentRow(string tablePrefix, DbDataReader reader)
        {
            // Each column name is the prefix joined straight to the field name, so with prefix
            // "it" the reader must expose "itId", "itItemCode" and so on. The ItemCode column
            // fills the Code property.
            return new ItemCode
                    {
                        Id = reader.ValueAsUniqueIdentifier(tablePrefix + "Id"),
                        Code = reader.ValueAsString(tablePrefix + "ItemCode"),
                        CategoryId = reader.ValueAsInt(tablePrefix + "CategoryId"),
                        IsAfterTax = reader.ValueAsBoolean(tablePrefix + "IsAfterTax"),
                        IsDeduction = reader.ValueAsBoolean(tablePrefix + "IsDeduction"),
                        IsSuperGuarantee = reader.ValueAsBoolean(tablePrefix + "IsSuperGuarantee"),
                        ItemId = reader.ValueAsInt(tablePrefix + "ItemId"),
                        ExportToXero = reader.ValueAsBoolean(tablePrefix + "ExportToXero")
                    };
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Inserts a new link row without checking for an existing one; LinkCode calls it only
        /// after Exists has returned false for the same key.
        /// </summary>
        private void CreateLink(ItemCode itemCode, WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId)
        {
            // The connection is closed in finally and also disposed by using, so it is released
            // even when the command throws.
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {

                        // The classification id is stored in the WageRateDetailId column, and the
                        // same column pairing is used by every other link query here.
                        cmd.CommandText = @"INSERT INTO ItemCodeLink (ItemCodeId,WageRateId,WageRateDetailId,PenaltyId,DayTypeId,SubTargetId,ApplicationId)
                                            VALUES(@ItemCodeId,@WageRateId,@WageRateDetailId,@PenaltyId,@DayTypeId,@SubTargetId,@ApplicationId)";
                        DBUtilities.CreateParameter(cmd, "@ItemCodeId", DbType.Guid, itemCode.Id);
                        DBUtilities.CreateParameter(cmd, "@WageRateId", DbType.Guid, wageRate.Id);
                        DBUtilities.CreateParameter(cmd, "@WageRateDetailId", DbType.Guid, classification.Id);
                        DBUtilities.CreateParameter(cmd, "@PenaltyId", DbType.Guid, penalty.Id);
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", DbType.Int32, dayType.Id);
                        DBUtilities.CreateParameter(cmd, "@SubTargetId", DbType.Int32, subTargetId);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);

                        cmd.ExecuteNonQuery();
                    }

                }
                finally
                {
                    conn.Close();
                }
            }
        }
        
        /// <summary>
        /// Rewrites only ItemCodeId on each row matching all six key values; the key columns
        /// themselves are left unchanged.
        /// </summary>
        private void UpdateLink(ItemCode itemCode, WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"UPDATE ItemCodeLink 
                                            SET ItemCodeId=@ItemCodeId WHERE WageRateId=@WageRateId AND WageRateDetailId=@WageRateDetailId 
                                            AND PenaltyId=@PenaltyId AND DayTypeId=@DayTypeId AND SubTargetId=@SubTargetId AND ApplicationId=@ApplicationId";
                        DBUtilities.CreateParameter(cmd, "@ItemCodeId", DbType.Guid, itemCode.Id);
                        DBUtilities.CreateParameter(cmd, "@WageRateId", DbType.Guid, wageRate.Id);
                        DBUtilities.CreateParameter(cmd, "@WageRateDetailId", DbType.Guid, classification.Id);
                        DBUtilities.CreateParameter(cmd, "@PenaltyId", DbType.Guid, penalty.Id);
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", DbType.Int32, dayType.Id);
                        DBUtilities.CreateParameter(cmd, "@SubTargetId", DbType.Int32, subTargetId);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        cmd.ExecuteNonQuery();
                    }

                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the link for a key whatever item code it points at; LinkCode uses it when it is
        /// given an item code with an empty id.
        /// </summary>
        private void RemoveLink(WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM ItemCodeLink 
                                            WHERE WageRateId=@WageRateId AND WageRateDetailId=@WageRateDetailId 
                                            AND PenaltyId=@PenaltyId AND DayTypeId=@DayTypeId AND SubTargetId=@SubTargetId
                                            AND ApplicationId=@ApplicationId";
                        DBUtilities.CreateParameter(cmd, "@WageRateId", DbType.Guid, wageRate.Id);
                        DBUtilities.CreateParameter(cmd, "@WageRateDetailId", DbType.Guid, classification.Id);
                        DBUtilities.CreateParameter(cmd, "@PenaltyId", DbType.Guid, penalty.Id);
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", DbType.Int32, dayType.Id);
                        DBUtilities.CreateParameter(cmd, "@SubTargetId", DbType.Int32, subTargetId);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        cmd.ExecuteNonQuery();
                    }

                }
                finally
                {
                    conn.Close();
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the item code for a key. Example: with itemCode.Id empty the key's link is removed;
        /// otherwise, if Exists finds a row it is updated to the new id, and if not, a row is
        /// inserted. Exists and the write run on separate connections, with no transaction in this
        /// method.
        /// </summary>
        public void LinkCode(ItemCode itemCode, WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId)
        {
            // An empty Guid means no item code for this key, so the link row is deleted rather
            // than stored with an empty id.
            if (itemCode.Id == Guid.Empty)
            {
                RemoveLink(wageRate, classification, penalty, dayType, subTargetId);
                return;
            }
            if (Exists(wageRate, classification, penalty, dayType, subTargetId))
                UpdateLink(itemCode, wageRate, classification, penalty, dayType, subTargetId);
            else
                CreateLink(itemCode, wageRate, classification, penalty, dayType, subTargetId);
        }

        /// <summary>
        /// Deletes every link row for the current ApplicationId, leaving item code rows in place.
        /// </summary>
        public void ResetLinks()
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM ItemCodeLink WHERE ApplicationId=@ApplicationId";

                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Only itemCode.Id is read, which lets Delete pass an ItemCode built from just an id and
        /// an empty string.
        /// </summary>
        public void ResetLinks(ItemCode itemCode)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM ItemCodeLink WHERE ItemCodeId=@Id AND ApplicationId=@ApplicationId";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, itemCode.Id);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// True when at least one link row matches all six key values; reading the first row is
        /// enough, so any further rows are ignored.
        /// </summary>
        public bool Exists(WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        
                        cmd.CommandText = @"SELECT ItemCodeId FROM ItemCodeLink 
                                            WHERE WageRateId=@WageRateId AND WageRateDetailId=@WageRateDetailId 
                                            AND PenaltyId=@PenaltyId AND DayTypeId=@DayTypeId AND SubTargetId=@SubTargetId 
                                            AND ApplicationId=@ApplicationId";
                        DBUtilities.CreateParameter(cmd, "@WageRateId", DbType.Guid, wageRate.Id);
                        DBUtilities.CreateParameter(cmd, "@WageRateDetailId", DbType.Guid, classification.Id);
                        DBUtilities.CreateParameter(cmd, "@PenaltyId", DbType.Guid, penalty.Id);
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", DbType.Int32, dayType.Id);
                        DBUtilities.CreateParameter(cmd, "@SubTargetId", DbType.Int32, subTargetId);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        using (var reader = cmd.ExecuteReader())
                        {
                            // Returning inside try still runs the finally block, so the connection
                            // is closed before the result reaches the caller.
                            return reader.Read();
                        }
                    }

                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Leaves the lookup to the database function dbo.RetrieveItemCode and returns its single
        /// value as a string.
        /// </summary>
        public string RetrieveCode(WageRate wageRate, WageClassification classification, Penalty penalty, DayType dayType, int subTargetId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {

                        // SELECT of a scalar function always yields one row, so ExecuteScalar
                        // returns a value or DBNull rather than null.
                        cmd.CommandText = @"SELECT dbo.RetrieveItemCode(@WageRateId,@ClassificationId,@PenaltyId,@DayTypeId,@SubTargetId,@ApplicationId)";
                        DBUtilities.CreateParameter(cmd, "@WageRateId", DbType.Guid, wageRate.Id);
                        // NullIfDefault is applied to the classification, penalty and day type
                        // ids, but not to the wage rate id or the sub-target id.
                        DBUtilities.CreateParameter(cmd, "@ClassificationId", DbType.Guid, classification.Id.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@PenaltyId", DbType.Guid, penalty.Id.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", DbType.Int32, dayType.Id.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@SubTargetId", DbType.Int32, subTargetId);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        // A database NULL comes back as DBNull.Value, whose ToString gives an
                        // empty string.
                        return cmd.ExecuteScalar().ToString();
                    }

                }
                finally
                {
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// Returns the item code with this id for the current ApplicationId, or null when there is
        /// no such row.
        /// </summary>
        public ItemCode Retrieve(Guid id)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The prefix must match the table alias in the FROM clause and is passed
                        // unchanged to ReadCurrentRow, so both reads use the same column names.
                        const string prefix = "it";
                        cmd.CommandText = @"SELECT " + StringUtilities.ColumnSelectList(prefix, Columns)
                                          + @" FROM ItemCode it
                                            WHERE ApplicationId=@ApplicationId AND Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);


                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return ReadCurrentRow(prefix, reader);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }

                // Reached when the reader had no row; the finally block has already closed the
                // connection by this point.
                return null;
            }
        }

        /// <summary>
        /// Looks up by the ItemCode column; if several rows share a code, only the first one the
        /// reader returns is mapped.
        /// </summary>
        public ItemCode Retrieve(string code)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        const string prefix = "it";
                        cmd.CommandText = @"SELECT " + StringUtilities.ColumnSelectList(prefix, Columns)
                                          + @" FROM ItemCode it
                                            WHERE ApplicationId=@ApplicationId AND ItemCode=@Code";

                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        DBUtilities.CreateParameter(cmd, "@Code", DbType.String, code);

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return ReadCurrentRow(prefix, reader);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }

                return null;
            }
        }

        /// <summary>
        /// Builds the whole list before the connection closes, so the caller never enumerates an
        /// open reader; with no rows it returns an empty list, not null.
        /// </summary>
        public IEnumerable<ItemCode> RetrieveList()
        {

            List<ItemCode> itemCodes = new List<ItemCode>();
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        const string prefix = "it";
                        cmd.CommandText = @"SELECT " + StringUtilities.ColumnSelectList(prefix, Columns)
                                          + @" FROM ItemCode it WHERE ApplicationId=@ApplicationId";

                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                itemCodes.Add(ReadCurrentRow(prefix, reader));
                            }

                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
            return itemCodes;
        }

        /// <summary>
        /// Inserts the item code under the current ApplicationId. The caller's object is changed
        /// when it has no id, so the caller can read the assigned id afterwards.
        /// </summary>
        public void Create(ItemCode itemCode)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // An empty id is replaced with Guid.NewGuid().ToComb() before the
                        // parameters are built, so the INSERT uses the new value.
                        if (itemCode.Id == default(Guid))
                            itemCode.Id = Guid.NewGuid().ToComb();

                        cmd.CommandText = @"INSERT INTO ItemCode (Id,ItemCode,Categoryid,ApplicationId,IsDeduction,IsAfterTax,IsSuperGuarantee, ItemId, ExportToXero)
                                            VALUES(@Id,@ItemCode,@CategoryId,@ApplicationId,@IsDeduction,@IsAfterTax,@IsSuperGuarantee, @ItemId, @ExportToXero)";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, itemCode.Id);
                        DBUtilities.CreateParameter(cmd, "@ItemCode", DbType.String, itemCode.Code);
                        DBUtilities.CreateParameter(cmd, "@CategoryId", DbType.Int32, itemCode.CategoryId);
                        DBUtilities.CreateParameter(cmd, "@IsDeduction", DbType.Boolean, itemCode.IsDeduction);
                        DBUtilities.CreateParameter(cmd, "@IsAfterTax", DbType.Boolean, itemCode.IsAfterTax);
                        DBUtilities.CreateParameter(cmd, "@IsSuperGuarantee", DbType.Boolean, itemCode.IsSuperGuarantee);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        // ItemId passes through NullIfDefault here and in Update, while CategoryId
                        // is written as it is.
                        DBUtilities.CreateParameter(cmd, "@ItemId", DbType.Int32, itemCode.ItemId.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@ExportToXero", DbType.Boolean, itemCode.ExportToXero);

                        cmd.ExecuteNonQuery();
                    }

                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites every stored field of the row with this id; the WHERE clause matches on Id
        /// alone, without ApplicationId.
        /// </summary>
        public void Update(Guid id, ItemCode itemCode)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"UPDATE ItemCode SET 
                                            ItemCode=@ItemCode,CategoryId=@CategoryId,IsDeduction=@IsDeduction,
                                            IsAfterTax=@IsAfterTax,IsSuperGuarantee=@IsSuperGuarantee, ItemId=@ItemId,
                                            ExportToXero=@ExportToXero
                                            WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@ItemCode", DbType.String, itemCode.Code);
                        DBUtilities.CreateParameter(cmd, "@CategoryId", DbType.Int32, itemCode.CategoryId);
                        DBUtilities.CreateParameter(cmd, "@IsDeduction", DbType.Boolean, itemCode.IsDeduction);
                        DBUtilities.CreateParameter(cmd, "@IsAfterTax", DbType.Boolean, itemCode.IsAfterTax);
                        DBUtilities.CreateParameter(cmd, "@IsSuperGuarantee", DbType.Boolean, itemCode.IsSuperGuarantee);
                        DBUtilities.CreateParameter(cmd, "@ItemId", DbType.Int32, itemCode.ItemId.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@ExportToXero", DbType.Boolean, itemCode.ExportToXero);
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        cmd.ExecuteNonQuery();
                        // The id is copied onto the object only after ExecuteNonQuery returns, so
                        // if the command throws the object keeps its old id.
                        itemCode.Id = id;
                    }

                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes only the ItemCode row; link rows are left alone here and are removed by Delete
        /// before this runs.
        /// </summary>
        void DbDelete(Guid id)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM ItemCode WHERE Id=@Id AND ApplicationId=@ApplicationId";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// Link rows are deleted before the item code row. Complete is reached only when both
        /// deletes succeed; otherwise disposing the scope rolls back the ambient transaction the
        /// two connections opened inside it.
        /// </summary>
        public void Delete(Guid id)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                // A temporary ItemCode carries the id, since ResetLinks reads nothing else from
                // it.
                ResetLinks(new ItemCode(id, string.Empty));
                DbDelete(id);
                scope.Complete();
            }
        }

        /// <summary>
        /// True when any link row for the current ApplicationId points at this item code's id.
        /// </summary>
        public bool IsLinked(ItemCode itemCode)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT ItemCodeId FROM ItemCodeLink WHERE ItemCodeId=@Id AND ApplicationId=@ApplicationId";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, itemCode.Id);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            return reader.Read();
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Checks the ItemCode table rather than the links; overloaded with the key-based Exists,
        /// which checks ItemCodeLink.
        /// </summary>
        public bool Exists(ItemCode itemCode)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT Id FROM ItemCode WHERE Id=@Id AND ApplicationId=@ApplicationId";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, itemCode.Id);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            return reader.Read();
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }


        #endregion

        /// <summary>
        /// Declared static readonly rather than const, so other assemblies read the value at run
        /// time instead of compiling it in.
        /// </summary>
        public static readonly int MaxDescription = 31;
    }
}
