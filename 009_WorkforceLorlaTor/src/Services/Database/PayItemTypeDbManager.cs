/*
 * Stores pay item types in the PayItemType table, where a row is addressed by the pair of Id and
 * PayItemSubTargetId rather than by Id alone. Every method opens its own connection from the base
 * class, runs one parameterised command and closes it in a finally block, so calls share no state
 * besides the connection settings and may come in any order. Reads go through the Columns select
 * list and ReadCurrentRow, which must agree on column aliases. Create may assign the next free Id
 * before inserting, and Update rewrites only the description.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
namespace Workforce.LorlaTor.Services.Database
{
    public class PayItemTypeDbManager : BaseDBManager, IPayItemTypeManager
    {
        /// <summary>
        /// Select list with aliases that ReadCurrentRow looks up by name. Any query whose rows are
        /// passed to ReadCurrentRow has to select these aliases, so renaming one here means
        /// renaming it there too. CanBeUnfinalised keeps its own column name.
        /// </summary>
        public static readonly string Columns =
            "PayItemType.Id as PayItemTypeId, PayItemType.Description as PayItemTypeDescription, PayItemType.PayItemSubTargetId as PayItemSubTargetId,PayItemCode,IsForweekending as PayItemTypeIsForweekending,IsExported as PayItemTypeIsExported, SundryType as PayItemTypeSundryType, ApprovalMode as PayItemTypeApprovalMode, CanBeUnfinalised";

        public PayItemTypeDbManager()
        {
        }

        public PayItemTypeDbManager(string connectionString) : base(connectionString)
        {
        }
        
        
        /// <summary>
        /// Returns one more than the highest Id in the table, or 1 when the table is empty. For
        /// example, with Ids 3 and 7 present it returns 8.
        /// </summary>
        private int NextId()
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = "SELECT COALESCE(MAX(Id),0)+1 FROM PayItemType";

                        return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                finally 
                {
                    connection.Close();
                }
            }
        }


        public void Create(PayItemType payItemType)
        {
            if (payItemType == null)
                throw new ArgumentNullException("payItemType");

            // Because & binds tighter than ||, this reads as (Id is 0 and sub-target is 0) or Id
            // is negative. So Id 0 with sub-target 0, or Id -2 with any sub-target, gets a
            // generated Id, while Id 0 with sub-target 5 is inserted with Id 0 as given. A
            // generated Id is written back onto the caller's object.
            if (payItemType.Id == 0 & payItemType.PayItemSubTargetId == 0 || payItemType.Id < 0)
                payItemType.Id = NextId();
           
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        // CanBeUnfinalised is not in the insert list, so the object's value for it
                        // is not stored here, though ReadCurrentRow reads it back from the table.
                        command.CommandText =
                            "INSERT INTO PayItemType (Id, Description,PayItemSubTargetId,PayItemCode,IsForweekending,IsExported,SundryType,ApprovalMode) VALUES (@Id, @Description,@PayItemSubTargetId,@PayItemCode,@IsForweekending,@IsExported,@SundryType,@ApprovalMode)";
                          
                        command.CreateParameter("@Id", DbType.Int32, payItemType.Id);
                        command.CreateParameter("@Description", DbType.String, payItemType.Description);
                        command.CreateParameter("@PayItemSubTargetId", DbType.Int32, payItemType.PayItemSubTargetId);
                        // The TypeCode enum goes into the PayItemCode column, which ReadCurrentRow
                        // casts back to PayItemTypeCode.
                        command.CreateParameter("@PayItemCode", DbType.Int32, payItemType.TypeCode);
                        command.CreateParameter("@IsForweekending", DbType.Int32, payItemType.IsForWeekending);
                        command.CreateParameter("@IsExported", DbType.Boolean, payItemType.IsExported);
                        command.CreateParameter("@SundryType", DbType.Int32, payItemType.SundryType);
                        command.CreateParameter("@ApprovalMode", DbType.Int32, payItemType.ApprovalMode);
                        
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        
        /// <summary>
        /// Changes only the Description of the row matched by id and subTargetId, and ignores every
        /// other field on payItemType. Afterwards the object carries the key it was written under,
        /// whether or not a row matched, since the affected-row count is not checked.
        /// </summary>
        public void Update(int id, int subTargetId, PayItemType payItemType)
        {
            if (payItemType == null)
                throw new ArgumentNullException("payItemType");

            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText =
                            "UPDATE PayItemType SET Description=@Description WHERE Id=@Id AND PayItemSubTargetId=@PayItemSubTargetId";

                        command.CreateParameter("@Id", DbType.Int32, id);
                        command.CreateParameter("@PayItemSubTargetId", DbType.Int32, subTargetId);
                        command.CreateParameter("@Description", DbType.String, payItemType.Description);

                        command.ExecuteNonQuery();

                        payItemType.Id = id;
                        payItemType.PayItemSubTargetId = subTargetId;
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Maps the reader's current row to a new PayItemType without advancing the reader, so the
        /// caller must already have called Read and got true. Integer columns are cast straight to
        /// their enums, so a stored number with no matching member gives an unnamed enum value
        /// rather than an error.
        /// </summary>
        public static PayItemType ReadCurrentRow(DbDataReader reader)
        {
            return new PayItemType
            {
                Id = reader.ValueAsInt("PayItemTypeId"),
                Description = reader.ValueAsString("PayItemTypeDescription"),
                PayItemSubTargetId = reader.ValueAsInt("PayItemSubTargetId"),
                TypeCode = (PayItemTypeCode)(reader.ValueAsInt("PayItemCode")),
                IsForWeekending = reader.ValueAsBoolean("PayItemTypeIsForweekending"),
                IsExported = reader.ValueAsBoolean("PayItemTypeIsExported"),
                SundryType = (PayItemSundryType)(reader.ValueAsInt("PayItemTypeSundryType")),
                ApprovalMode = (PayItemApprovalMode)(reader.ValueAsInt("PayItemTypeApprovalMode")),
                CanBeUnfinalised = reader.ValueAsBoolean("CanBeUnfinalised")
            };
        }
        
        /// <summary>
        /// Returns the first row matching the compound key, or null when none matches. Returning
        /// from inside the using blocks still runs the finally, so the connection is closed on both
        /// paths.
        /// </summary>
        public PayItemType Retrieve(int id, int subTargetId)
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = "SELECT " + Columns + " FROM PayItemType WHERE Id=@Id AND PayItemSubTargetId=@PayItemSubTargetId";
                        
                        command.CreateParameter("@Id", DbType.Int32, id);
                        command.CreateParameter("@PayItemSubTargetId", DbType.Int32, subTargetId);
                        
                        using (var reader = command.ExecuteReader())
                        {
                            if(reader.Read())
                            {
                                return ReadCurrentRow(reader);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Loads every row with no filter and no ORDER BY, so the order is whatever the database
        /// returns. An empty table gives an empty collection, not null.
        /// </summary>
        public Collection<PayItemType> RetrieveList()
        {
            var payItemTypes = new Collection<PayItemType>();
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = @"SELECT " + Columns + @" FROM PayItemType";

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                payItemTypes.Add(ReadCurrentRow(reader));
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return payItemTypes;
        }

        /// <summary>
        /// Removes the row with this compound key. A key that matches nothing leaves the table
        /// unchanged and raises no error, because the affected-row count is ignored.
        /// </summary>
        public void Delete(int id, int subTargetId)
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = "DELETE FROM PayItemType  WHERE Id=@Id AND PayItemSubTargetId=@PayItemSubTargetId";
                        command.CreateParameter("@Id", DbType.Int32, id);
                        command.CreateParameter("@PayItemSubTargetId", DbType.Int32, subTargetId);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
