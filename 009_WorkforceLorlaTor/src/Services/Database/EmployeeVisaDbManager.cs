/*
 * Stores and loads EmployeeVisa records in the EmployeeVisa table through ADO.NET commands with
 * named parameters. Each call opens a fresh connection from GetConnection and closes it in a
 * finally block. The Columns array builds the SELECT list and also feeds the name-to-ordinal
 * mapping that ReadCurrentRow uses, so every name in it must exist in the table. Persist chooses
 * between Insert and Update by whether the visa's Id is empty. Insert gives the visa a new comb
 * Guid before writing it, so callers see the new Id on their own object afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
  public class EmployeeVisaDbManager : BaseDBManager, IEmployeeVisaManager
  {
    #region static fields
    /// <summary>
    /// ReadCurrentRow looks values up by these names through the mapping, so every name it asks for
    /// must appear here.
    /// </summary>
    public static readonly string[] Columns = new string[]
    {
      "Id",
      "GroupId",
      "Description",
      "MaximumHoursPerWeek",
      "ExpiryMonths" 
    };
    #endregion

    #region constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public EmployeeVisaDbManager()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public EmployeeVisaDbManager(string connectionString)
      : base(connectionString)
    {
    }
    #endregion

    #region methods
    /// <summary>
    /// Reads an employee visa from the result set.
    /// </summary>
    /// <param name="mapping">The mapping.</param>
    /// <param name="reader">The reader.</param>
    /// <returns></returns>
    public static EmployeeVisa ReadCurrentRow(DatabaseOrdinalMapping mapping, DbDataReader reader)
    {
      // Each field passes a default of its own type (Guid.Empty, empty string, 0) as the third
      // argument to ValueAs.
      EmployeeVisa visa = new EmployeeVisa
      {
        Id = DBUtilities.ValueAs(reader, mapping["Id"], Guid.Empty),
        GroupId = DBUtilities.ValueAs(reader, mapping["GroupId"], Guid.Empty),
        Description = DBUtilities.ValueAs(reader, mapping["Description"], string.Empty),
        ExpiryMonths = DBUtilities.ValueAs(reader, mapping["ExpiryMonths"], 0),
        MaximumHoursPerWeek = DBUtilities.ValueAs(reader, mapping["MaximumHoursPerWeek"], 0)
      };
      return visa;
    }

    /// <summary>
    /// Persist an existig visa (or insert a new one).
    /// </summary>
    /// <param name="visa"></param>
    public void Persist(EmployeeVisa visa)
    {
      // An empty Id marks a visa that is not yet stored. Any other Id goes to Update, and an Id
      // with no matching row changes nothing and raises no error here.
      if (visa.Id == Guid.Empty)
      {
        Insert(visa);
      }
      else
      {
        Update(visa.Id, visa);
      }
    }

    /// <summary>
    /// Retrieve specified visa
    /// </summary>
    /// <param name="id">Id of visa to retrieve.</param>
    /// <returns>Returns the specified visa.</returns>
    public EmployeeVisa Retrieve(Guid id)
    {
      using (DbConnection connection = GetConnection())
      {
        connection.Open();

        try
        {
          using (DbCommand cmd = connection.CreateCommand())
          {
            // Only the first matching row is read; with no row the method falls through to return
            // null, and the finally closes the connection before either return.
            cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList(Columns) + " FROM EmployeeVisa WHERE Id=@Id";
            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

            using (DbDataReader reader = cmd.ExecuteReader())
            {
              if (reader.Read())
              {
                return ReadCurrentRow(new DatabaseOrdinalMapping(reader, Columns), reader);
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
    /// Returns a list of visas for the specified group.
    /// </summary>
    /// <param name="groupId">The id of the group.</param>
    public IEnumerable<EmployeeVisa> RetrieveList( Guid groupId )
    {
      List<EmployeeVisa> list = new List<EmployeeVisa>();
      using (DbConnection connection = GetConnection())
      {
        connection.Open();

        try
        {
          using (DbCommand cmd = connection.CreateCommand())
          {
            cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList(Columns) + " FROM EmployeeVisa WHERE GroupId=@GroupId";
            DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);

            using (DbDataReader reader = cmd.ExecuteReader())
            {
              // The mapping is built once from the reader and reused for every row; when no rows
              // match, an empty list is returned and not null.
              DatabaseOrdinalMapping mapping = new DatabaseOrdinalMapping(reader, Columns);
              while (reader.Read())
              {
                list.Add(ReadCurrentRow(mapping, reader));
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

    /// <summary>
    /// Update a visa in the database.
    /// </summary>
    /// <param name="id">The visa id.</param>
    /// <param name="visa">The visa itself.</param>
    public void Update(Guid id, EmployeeVisa visa)
    {
      using (DbConnection connection = GetConnection())
      {
        connection.Open();

        try
        {
          using (DbCommand cmd = connection.CreateCommand())
          {
            // GroupId is rewritten as well, so an update can move a visa to another group; Id
            // alone selects the row.
            cmd.CommandText = @"UPDATE EmployeeVisa SET
                                                Description=@Description,
                                                MaximumHoursPerWeek=@MaximumHoursPerWeek,
                                                ExpiryMonths=@ExpiryMonths,
                                                GroupId=@GroupId
                                                WHERE Id=@Id";
            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
            DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, visa.GroupId);
            DBUtilities.CreateParameter(cmd, "@Description", DbType.String, visa.Description);
            DBUtilities.CreateParameter(cmd, "@MaximumHoursPerWeek", DbType.Int32, visa.MaximumHoursPerWeek);
            DBUtilities.CreateParameter(cmd, "@ExpiryMonths", DbType.Int32, visa.ExpiryMonths);
            // The affected-row count is not checked.
            cmd.ExecuteNonQuery();
          }
        }
        finally
        {
          connection.Close();
        }
      }
    }

    /// <summary>
    /// Insert a new visa in the database.
    /// </summary>
    /// <param name="visa"></param>
    public void Insert(EmployeeVisa visa)
    {
      // A new comb Guid replaces any Id the visa had, even when Insert is called directly and not
      // through Persist. ToComb overwrites six bytes near the end of a random Guid with bytes of
      // the current clock ticks.
      visa.Id = Guid.NewGuid().ToComb();
      using (DbConnection connection = GetConnection())
      {
        connection.Open();

        try
        {
          using (DbCommand cmd = connection.CreateCommand())
          {
            cmd.CommandText = @"INSERT INTO EmployeeVisa (
                                                    Id, GroupId, Description,MaximumHoursPerWeek,ExpiryMonths
                                                ) VALUES (
                                                    @Id, @GroupId, @Description, @MaximumHoursPerWeek, @ExpiryMonths
                                                )";
            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, visa.Id);
            DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, visa.GroupId);
            DBUtilities.CreateParameter(cmd, "@Description", DbType.String, visa.Description);
            DBUtilities.CreateParameter(cmd, "@MaximumHoursPerWeek", DbType.Int32, visa.MaximumHoursPerWeek);
            DBUtilities.CreateParameter(cmd, "@ExpiryMonths", DbType.Int32, visa.ExpiryMonths);
            // The Id was set on the object before this command runs, so the visa still carries the
            // new Id if the insert throws.
            cmd.ExecuteNonQuery();
          }
        }
        finally
        {
          connection.Close();
        }
      }
    }

    /// <summary>
    /// Removes the row with this Id; a missing Id removes nothing and raises no error from this
    /// code.
    /// </summary>
    public void Delete(Guid id)
    {
      using (DbConnection connection = GetConnection())
      {
        connection.Open();

        try
        {
          using (DbCommand cmd = connection.CreateCommand())
          {
            cmd.CommandText = "DELETE FROM EmployeeVisa WHERE Id=@Id";
            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
            cmd.ExecuteNonQuery();
          }
        }
        finally
        {
          connection.Close();
        }
      }
    }
    #endregion
  }
}
